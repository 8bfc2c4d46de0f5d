// Stand-in for the maker's LZH archive reader (namespace Lantevan.WinNcc.LZH), used by the FileWatcher to list the
// files of an archive carried in a control envelope. It reads the archives of the NativeInterop.Archiver stand-in
// (stubs/NativeInterop/Archiver.cs), which are ZIP; a damaged or foreign archive throws InvalidDataException.
namespace Lantevan.WinNcc.LZH
{
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;

    public static class LzhArchive
    {
        /// <summary>
        /// Имена файлов архива.
        /// </summary>
        public static IList<string> GetFileNames(byte[] archive)
        {
            using (var zip = new ZipArchive(new MemoryStream(archive), ZipArchiveMode.Read))
            {
                return zip.Entries.Select(entry => entry.FullName).ToList();
            }
        }
    }
}
