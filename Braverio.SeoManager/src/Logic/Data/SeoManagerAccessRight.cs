using System;
using System.Text.Json.Serialization;
using EPiServer.Data;

namespace Braverio.SeoManager.Logic.Data
{
    /// <summary>
    /// A user's or role's right to an admin screen, kept in a store of its own.
    /// </summary>
    public class SeoManagerAccessRight
    {
        [JsonIgnore]
        public Identity Id { get; set; }

        /// <summary>
        /// The id the settings screen lists and removes the right by.
        /// </summary>
        [JsonPropertyName("id")]
        public Guid RightId { get; set; }
        public string PageName { get; set; }
        public string UserOrGroupName { get; set; }
        public UserType UserType { get; set; }
    }
}
