// Stand-in for Archiver of the maker's Lantevan.WinNcc.NativeInterop assembly, a wrapper over the native LZH
// archiver that can't be had here. Archives are written for real, in ZIP format (System.IO.Compression): one entry
// per file of the packed directory, named by its path relative to it; CheckLzhArchive recognises an archive by the
// ZIP signature "PK\x03\x04" (or "PK\x05\x06" for an empty one) at its start. Archives of the real LZH archiver are
// therefore not readable by this stand-in, and the other way round.
namespace Lantevan.WinNcc.NativeInterop
{
    using System;
    using System.IO;
    using System.IO.Compression;

    /// <summary>
    /// Результат операции архиватора.
    /// </summary>
    public enum Result
    {
        Success = 0,
        FileNotFound = 1,
        BadArchive = 2,
        Error = 3
    }

    public static class Archiver
    {
        /// <summary>
        /// Упаковать файлы каталога (с подкаталогами) в архив; сам архив может лежать в этом каталоге.
        /// </summary>
        public static int Archive(string directoryPath, string archiveFilePath)
        {
            var root = Path.GetFullPath(directoryPath);
            var archive = Path.GetFullPath(archiveFilePath);
            var files = Directory.GetFiles(root, "*", SearchOption.AllDirectories);
            using (var zip = ZipFile.Open(archive, ZipArchiveMode.Create))
            {
                foreach (var file in files)
                {
                    if (!string.Equals(file, archive, StringComparison.Ordinal))
                    {
                        zip.CreateEntryFromFile(file, file.Substring(root.Length).TrimStart(Path.DirectorySeparatorChar).Replace(Path.DirectorySeparatorChar, '/'));
                    }
                }
            }

            return (int)Result.Success;
        }

        /// <summary>
        /// Распаковать архив в каталог; возвращает код <see cref="Result"/>.
        /// </summary>
        public static int Extract(string archiveFilePath, string directoryPath)
        {
            if (!File.Exists(archiveFilePath))
            {
                return (int)Result.FileNotFound;
            }

            if (!CheckLzhArchive(archiveFilePath))
            {
                return (int)Result.BadArchive;
            }

            try
            {
                using (var zip = ZipFile.OpenRead(archiveFilePath))
                {
                    var root = Path.GetFullPath(directoryPath);
                    foreach (var entry in zip.Entries)
                    {
                        var target = Path.GetFullPath(Path.Combine(root, entry.FullName));
                        if (!target.StartsWith(root, StringComparison.Ordinal))
                        {
                            return (int)Result.BadArchive;
                        }

                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        entry.ExtractToFile(target, true);
                    }
                }
            }
            catch (InvalidDataException)
            {
                return (int)Result.BadArchive;
            }

            return (int)Result.Success;
        }

        /// <summary>
        /// Проверить, что файл является архивом (по сигнатуре в начале файла).
        /// </summary>
        public static bool CheckLzhArchive(string path)
        {
            if (!File.Exists(path))
            {
                return false;
            }

            var header = new byte[4];
            using (var stream = File.OpenRead(path))
            {
                if (stream.Read(header, 0, 4) != 4)
                {
                    return false;
                }
            }

            return header[0] == 'P' && header[1] == 'K' && ((header[2] == 3 && header[3] == 4) || (header[2] == 5 && header[3] == 6));
        }
    }
}
