/*
 * Sends the DPI file carried inside a software update to the policy manager. The update's type is
 * checked for HasDpiAttribute first, so a wrong type fails before any file is opened. The update
 * file is then loaded from the store, the DPI entry is extracted from it and passed to
 * PolicyManagerClient.SendDpi. A missing update file or entry raises WinNccException.
 */
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Attributes;
using Lantevan.WinNcc.Contracts.Helpers;
using Lantevan.WinNcc.Contracts.Interfaces;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Extensions;
using Lantevan.WinNcc.Edm.Loaders;
using Lantevan.WinNcc.Exceptions;

namespace Lantevan.WinNcc.Wrappers
{
   public class DpiDistributionWrapper
   {
      private readonly IFileManager fileManager;
      private readonly PolicyManagerClient policyManagerClient;
      private readonly SoftwareUpdateStore softwareUpdateStore;
      /// <summary>
      /// Fixed entry name that ExtractDpi looks up inside the loaded update file.
      /// </summary>
      private readonly string dpiFileName = "ipoque_PACE2_dpid.xml";

      public DpiDistributionWrapper(IFileManager fileManager)
      {
         this.fileManager = fileManager;
         // Both helpers get the same injected file manager, so all file access goes through one
         // IFileManager.
         policyManagerClient = new PolicyManagerClient(fileManager);
         softwareUpdateStore = new SoftwareUpdateStore(fileManager);
      }

      public void Send(SoftwareUpdate softwareUpdate)
      {
         ValidateSoftwareUpdate(softwareUpdate);
         // The nested usings dispose dpi first, then update, even if SendDpi throws.
         using (FileContainer update = LoadSoftwareUpdateFile(softwareUpdate))
         using (FileContainer dpi = ExtractDpi(update))
         {
            policyManagerClient.SendDpi(dpi);
         }
      }

      /// <summary>
      /// A null result from ExtractFile becomes an exception, so callers of this virtual method
      /// never receive null.
      /// </summary>
      protected virtual FileContainer ExtractDpi(FileContainer softwareUpdateFile)
      {
         FileContainer dpiFile = fileManager.ExtractFile(softwareUpdateFile, dpiFileName);
         if (dpiFile == null)
         {
            throw new WinNccException("Dpi не найден в файле обновления");
         }
         return dpiFile;
      }

      /// <summary>
      /// Returns true only when the update-type enum value carries HasDpiAttribute.
      /// </summary>
      private bool CanHaveDpi(SoftwareUpdateType softwareUpdateType)
      {
         HasDpiAttribute attribute = softwareUpdateType.GetAttributeOfType<HasDpiAttribute>();
         return attribute != null;
      }

      private FileContainer LoadSoftwareUpdateFile(SoftwareUpdate softwareUpdate)
      {
         FileContainer update = softwareUpdateStore.LoadContext(softwareUpdate);
         if (update == null)
         {
            throw new WinNccException("Файл обновления не найден");
         }
         return update;
      }

      private void ValidateSoftwareUpdate(SoftwareUpdate softwareUpdate)
      {
         if (!CanHaveDpi(softwareUpdate.SoftwareUpdateType))
         {
            throw new WinNccException(string.Format("Тип обновления {0} не может содержать dpi", softwareUpdate.SoftwareUpdateType));
         }
      }
   }
}
