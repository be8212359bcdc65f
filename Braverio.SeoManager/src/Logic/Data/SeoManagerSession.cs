using EPiServer.Data;

namespace Braverio.SeoManager.Logic.Data
{
    /// <summary>
    /// What a user last selected on the admin screens, kept in a store of its own.
    /// </summary>
    public class SeoManagerSession
    {
        public Identity Id { get; set; }
        public string UserName { get; set; }
        public string SelectedLanguage { get; set; }
    }
}
