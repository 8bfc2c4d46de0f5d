/*
 * Looks up named WPF resources through the running application and caches every one it finds in a
 * static, thread-safe dictionary shared by all callers. GetImageByObjectType maps each listed
 * DomainModel value to an image key and passes it to GetResource, which checks the cache before
 * searching the application's resources.
 */
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Media;
using Lantevan.WinNcc.Contracts;

namespace Lantevan.WinNcc.UICommon.Helpers
{
    public class ResourceHelper
    {
        private static readonly ConcurrentDictionary<string, object> resources =
            new ConcurrentDictionary<string, object>();

        /// <summary>
        /// Returns null for any DomainModel value that has no case below, and also when the named
        /// image resource cannot be found.
        /// </summary>
        public static ImageSource GetImageByObjectType(DomainModel objectType)
        {
            switch (objectType)
            {
                case DomainModel.User:
                    return GetResource<ImageSource>("imgUser");
                case DomainModel.Coordinator:
                    return GetResource<ImageSource>("imgCoordinator");
                case DomainModel.Workstation:
                    return GetResource<ImageSource>("imgWorkstation");
                case DomainModel.Division:
                    return GetResource<ImageSource>("imgNetworkUsersGroup");
                case DomainModel.NetworkGroup:
                    return GetResource<ImageSource>("imgNetworkGroup");
                case DomainModel.Network:
                    return GetResource<ImageSource>("imgNetwork");
                case DomainModel.SystemUser:
                    return GetResource<ImageSource>("imgSystemUser");
                case DomainModel.AppliedTask:
                    return GetResource<ImageSource>("imgTasks");
                case DomainModel.TemplateContainer:
                    return GetResource<ImageSource>("imgTemplate");
                case DomainModel.Endpoint:
                    return GetResource<ImageSource>("imgEndpoint");
                case DomainModel.DnsSegment:
                    return GetResource<ImageSource>("imgDnsSegment");
            }
            return null;
        }

        public static T GetResource<T>(string name) where T : class
        {
            // Without a running WPF application there is nothing to search, so the lookup returns
            // null and caches nothing.
            if (System.Windows.Application.Current == null)
            {
                return default(T);
            }

            if (string.IsNullOrEmpty(name))
            {
                return default(T);
            }

            object resource;
            // Only found resources are cached, so a missing name is searched again on every call.
            // Once a name is cached, later changes to the application's resources for that name
            // are not seen.
            if (!resources.TryGetValue(name, out resource))
            {
                resource = System.Windows.Application.Current.TryFindResource(name);
                if (resource != null)
                {
                    resources.TryAdd(name, resource);
                }
            }
            // A resource of another type yields null here, even when it is cached.
            return resource as T;
        }
    }
}
