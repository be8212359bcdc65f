using System;
using System.Collections.Generic;
using System.Linq;
using EPiServer.Data.Dynamic;

namespace Braverio.SeoManager.Logic.Data
{
    /// <summary>
    /// The rights of users and roles to the admin screens.
    /// </summary>
    public static class AccessRightsHandler
    {
        private static DynamicDataStore Store
        {
            get { return typeof(SeoManagerAccessRight).GetOrCreateStore(); }
        }

        public static List<SeoManagerAccessRight> GetAccessRightsForPage(string pageName)
        {
            return Store.LoadAll<SeoManagerAccessRight>().Where(r => r.PageName == pageName).ToList();
        }

        /// <summary>
        /// Adds the right unless the user or role already has it; returns null then.
        /// </summary>
        public static SeoManagerAccessRight AddNewAccessRight(string pageName, string userOrGroupName, UserType type)
        {
            if (GetAccessRightsForPage(pageName).Any(r => r.UserType == type && string.Equals(r.UserOrGroupName, userOrGroupName, StringComparison.OrdinalIgnoreCase)))
            {
                return null;
            }
            var right = new SeoManagerAccessRight { RightId = Guid.NewGuid(), PageName = pageName, UserOrGroupName = userOrGroupName, UserType = type };
            Store.Save(right);
            return right;
        }

        /// <summary>
        /// Removes the rights with the given ids; returns the ids removed.
        /// </summary>
        public static List<string> RemoveAccessRights(string[] ids)
        {
            var removed = new List<string>();
            var store = Store;
            foreach (var right in store.LoadAll<SeoManagerAccessRight>().Where(r => ids.Contains(r.RightId.ToString())).ToList())
            {
                store.Delete(right);
                removed.Add(right.RightId.ToString());
            }
            return removed;
        }
    }
}
