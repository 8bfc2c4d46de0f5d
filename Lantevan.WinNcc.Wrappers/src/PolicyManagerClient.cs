/*
 * Writes a DPI file into a fixed folder under the machine-wide application data directory. SendDpi
 * makes sure the folder exists, cleans it, and then writes the file under the container's own
 * name.
 */
using System;
using System.IO;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Interfaces;
using SystemEnv = System.Environment;

namespace Lantevan.WinNcc.Wrappers
{
  public class PolicyManagerClient
  {
    public PolicyManagerClient(IFileManager fileManager)
    {
      this.fileManager = fileManager;
      // The path is fixed at construction, so every send from one instance targets the same
      // folder.
      directoryPath = Path.Combine(SystemEnv.GetFolderPath(SystemEnv.SpecialFolder.CommonApplicationData),
        "LanteVan", "ViPNet Policy Manager", "DPI", "Classificator");
    }

    public void SendDpi(FileContainer dpi)
    {
      // The folder is created before it is cleaned, so cleaning never runs on a missing folder.
      CreateDirectoryForDpi();
      CleanDirectoryForDpi();
      SaveToDirectoryForDpi(dpi);
    }

    private void CleanDirectoryForDpi()
    {
      fileManager.CleanDirectory(directoryPath);
    }

    private void CreateDirectoryForDpi()
    {
      fileManager.CreateDirectory(directoryPath);
    }

    private void SaveToDirectoryForDpi(FileContainer dpi)
    {
      var path = Path.Combine(directoryPath, dpi.Name);
      fileManager.CreateFile(dpi.Content, path);
    }

    private readonly string directoryPath;
    private readonly IFileManager fileManager;
  }
}
