namespace Braverio.SeoManager.Licensing
{
    /// <summary>
    /// Base class of the licence restrictions read from the licence file.
    /// </summary>
    public abstract class Restrict
    {
        protected Restrict()
        {
        }

        /// <summary>
        /// Gets the data of the restriction that the licence signature covers.
        /// </summary>
        public abstract string SignData { get; }

        /// <summary>
        /// Gets the restriction description.
        /// </summary>
        public abstract string Description { get; }

        protected abstract bool InternCheck(ref string message, string licenseType);

        protected abstract void Init(ref string message);

        /// <summary>
        /// Initializes the restriction, then checks it.
        /// </summary>
        public bool Validate(ref string message, string licenseType)
        {
            Init(ref message);
            return InternCheck(ref message, licenseType);
        }
    }
}
