/*
 * File system helpers for the import. They save an incoming stream as an .lzh file, create a
 * uniquely named temporary directory, extract an archive into a directory, read a file into a byte
 * array and delete a directory tree. The methods share no state, and failures in saving or
 * extraction are logged under "Import" before an exception reaches the caller.
 */
using System;
using System.IO;

using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Communication.Server.Properties;
using Lantevan.WinNcc.Core;

namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager
{
    public class CommonFileTasksHelper
    {
        public string CreateArchive(Stream sourceStream, string name, string directoryPath)
        {
            // Only the extension changes, so "net.dat" becomes "net.lzh"; FileMode.Create
            // overwrites an existing file with that name.
            string path = Path.Combine(directoryPath, Path.GetFileNameWithoutExtension(name) + ".lzh");
            try
            {
                using (var destinationStream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    this.WriteFromStreamToStream(sourceStream, destinationStream);
                }
            }
            catch (Exception ex)
            {
                string message = string.Format(Resources.UnableToReadStreamArchive, name);
                WinNccLogger.WriteError(ex, message, "Import");
                // Rethrowing with throw keeps the original exception and stack trace for the
                // caller after logging.
                throw;
            }

            return path;
        }

        public string CreateTempDirectory()
        {
            // A new Guid as the folder name keeps separate imports from sharing a directory.
            var randomDirectory = Guid.NewGuid().ToString();
            string path = Path.Combine(Path.GetTempPath(), randomDirectory);
            path = Path.Combine(path);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            return path;
        }

        public void DeleteDirectory(string directoryPath)
        {
            if (Directory.Exists(directoryPath))
            {
                // Deletes recursively with all contents; a missing directory is ignored, not an
                // error.
                Directory.Delete(directoryPath, true);
            }
        }

        public void ExtractFiles(string filePath, string directoryPath)
        {
            try
            {
                ArchiveHelper.ExtractArchive(filePath, directoryPath);
            }
            catch (Exception ex)
            {
                string message = string.Format(Resources.UnableToUnzipFile, filePath);
                WinNccLogger.WriteError(ex, message, "Import");
                // The caller gets a plain Exception carrying only the message; the original
                // exception is kept only in the log.
                throw new Exception(message);
            }
        }

        public byte[] ReadFileContent(string filePath)
        {
            using (var fileStream = new FileStream(filePath, FileMode.Open))
            {
                var body = new byte[fileStream.Length];
                fileStream.Read(body, 0, body.Length);
                return body;
            }
        }

        private void WriteFromStreamToStream(Stream sourceStream, Stream targetStream)
        {
            const int DefaultBufferSize = 4096;

            var readedByteCount = 0;
            var bufferSize = DefaultBufferSize;
            var buffer = new byte[bufferSize];
            // Copies in 4096-byte chunks from the source's current position until Read returns 0;
            // the source is not rewound first.
            while ((readedByteCount = sourceStream.Read(buffer, 0, bufferSize)) > 0)
            {
                targetStream.Write(buffer, 0, readedByteCount);
            }
        }
    }
}
