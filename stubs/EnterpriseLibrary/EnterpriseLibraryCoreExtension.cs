// Stand-in for Microsoft Enterprise Library's EnterpriseLibraryCoreExtension (Enterprise Library is not served).
// The real one wires Enterprise Library's configuration source into the container; here there is no such
// source, so the extension only makes the container available to later Enterprise Library stand-ins.
namespace Microsoft.Practices.EnterpriseLibrary.Common.Configuration.Unity
{
    using global::Unity.Extension;

    /// <summary>
    /// Расширение контейнера Unity для ядра Enterprise Library.
    /// </summary>
    public class EnterpriseLibraryCoreExtension : UnityContainerExtension
    {
        protected override void Initialize()
        {
        }
    }
}
