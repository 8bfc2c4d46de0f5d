/*
 * Wraps the native archiver so callers can work with in-memory FileContainer objects instead of
 * paths. Packing writes each container into a new GUID-named temp folder, has the native code
 * archive that folder into a file inside it, reads the result back into memory and then deletes
 * the folder. Unpacking writes the archive into a temp folder, extracts it there, removes the
 * archive copy and reads each remaining top-level file back, deleting each one after reading it.
 * Extraction failures reach callers as UnmanagedCodeException after being logged; packing failures
 * are logged and replaced with an exception carrying the PackError text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lantevan.WinNcc.Contracts.Exceptions;
using Lantevan.WinNcc.Core;

namespace Lantevan.WinNcc.Contracts
{
    public static class ArchiveHelper
    {
        /// <summary>
        /// Only delegates to the native LZH check; what true or false means comes from that call.
        /// </summary>
        public static bool CheckArchive(string path)
        {
            return NativeInterop.Archiver.CheckLzhArchive(path);
        }

        public static FileContainer CreateArchiveForFileList(IEnumerable<FileContainer> files, string archiveFileName)
        {
            // A new GUID on every call keeps concurrent calls from sharing one working folder.
            var directoryPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            var directory = new DirectoryInfo(directoryPath);

            var archiveFilePath = Path.Combine(directoryPath, archiveFileName);
            try
            {
                if (!directory.Exists)
                    directory.Create();

                // Containers with the same Name overwrite each other, because CreateFile uses
                // File.Create, which truncates an existing file.
                foreach (var file in files)
                {
                    CreateFile(directoryPath, file);
                }

                NativeInterop.Archiver.Archive(directoryPath, archiveFilePath);

                using (var stream = File.Open(Path.Combine(directoryPath, archiveFileName), FileMode.Open))
                {
                    var reader = new BinaryReader(stream);

                    // The bytes are copied into a MemoryStream so the returned container stays
                    // usable after the finally block removes the folder.
                    return new FileContainer(archiveFileName, new MemoryStream(reader.ReadBytes((int) stream.Length)));
                }
            }
            catch (Exception exception)
            {
                // Any failure, including while writing the input files, ends here; the caller sees
                // only the PackError message, and the original exception survives only in the log.
                WinNccLogger.WriteError(exception, "NativeInterop");

                throw new Exception(Properties.Resources.PackError);
            }
            finally
            {
                // Runs whether packing succeeded or failed, so the working folder is removed in
                // both cases.
                if (Directory.Exists(directory.FullName))
                    Directory.Delete(directory.FullName, true);
            }
        }

        /// <summary>
        ///     Extracts archive to <paramref name="directoryPath" />.
        /// </summary>
        public static void ExtractArchive(string filePath, string directoryPath)
        {
            // Unlike the container overload, this writes into the caller's directory and leaves
            // the extracted files there.
            TryExtractArchive(filePath, directoryPath);
        }

        /// <summary>
        ///     Extracts archive to temp directory. After extraction extracted files are deleted.
        /// </summary>
        public static IEnumerable<FileContainer> ExtractArchive(FileContainer archiveFile)
        {
            var extractedFiles = new List<FileContainer>();
            var tempDirectoryPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            var tempDirectory = new DirectoryInfo(tempDirectoryPath);
            if (!tempDirectory.Exists)
                tempDirectory.Create();

            var archivePath = Path.Combine(tempDirectoryPath, archiveFile.Name);
            CreateFile(tempDirectoryPath, archiveFile);
            TryExtractArchive(archivePath, tempDirectoryPath);
            // The archive copy is deleted before enumerating, so it is not returned among the
            // extracted files.
            File.Delete(archivePath);

            // GetFiles lists only the top level, so files that extraction places in subfolders are
            // not returned.
            foreach (var extractedFile in tempDirectory.GetFiles())
            {
                using (var stream = File.Open(extractedFile.FullName, FileMode.Open))
                {
                    var reader = new BinaryReader(stream);
                    extractedFiles.Add(new FileContainer(extractedFile.Name, new MemoryStream(reader.ReadBytes((int) stream.Length))));
                }
                extractedFile.Delete();
            }
            return extractedFiles;
        }

        /// <summary>
        ///     Extract archive to temp directory. After extraction extracted files are deleted.
        /// </summary>
        public static FileContainer ExtractFile(FileContainer archiveFile, string fileName)
        {
            // Extracts every file, then picks by case-insensitive name; null when none matches,
            // and SingleOrDefault throws InvalidOperationException if more than one does.
            return ExtractArchive(archiveFile).SingleOrDefault(x => x.Name.Equals(fileName, StringComparison.OrdinalIgnoreCase));
        }

        private static void CreateFile(string directoryPath, FileContainer fileRecord)
        {
            using (var file = File.Create(Path.Combine(directoryPath, fileRecord.Name)))
            {
                // Resetting Position makes the whole content get copied even if the stream was
                // already read; this needs a seekable stream.
                fileRecord.Content.Position = 0;
                fileRecord.Content.CopyTo(file);
                file.Flush();
            }
        }

        private static void TryExtractArchive(string filePath, string directoryPath)
        {
            try
            {
                int unpackResult = NativeInterop.Archiver.Extract(filePath, directoryPath);
                // Any code other than Success becomes an exception whose message includes the
                // native return code.
                if (unpackResult != (int) NativeInterop.Result.Success)
                {
                    throw new UnmanagedCodeException(string.Format(Properties.Resources.UnpackError, unpackResult));
                }
            }
            catch (UnmanagedCodeException ex)
            {
                WinNccLogger.WriteError(ex, "NativeInterop");
                // Plain throw keeps the stack trace and stops the general catch below from
                // wrapping the exception a second time.
                throw;
            }
            catch (Exception ex)
            {
                WinNccLogger.WriteError(ex, "NativeInterop");
                // Other exceptions, such as those from the interop call itself, are logged and
                // replaced, so callers only need to catch UnmanagedCodeException.
                throw new UnmanagedCodeException(Properties.Resources.UnpackError);
            }
        }
    }
}
