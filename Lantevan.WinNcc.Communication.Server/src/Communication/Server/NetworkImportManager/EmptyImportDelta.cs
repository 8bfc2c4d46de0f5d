/*
 * An IImportDelta that carries no content: it reports the files as equal and returns empty line
 * sets, zero-length byte arrays and empty strings for both the current and the previous file.
 */
using System.Collections.Generic;
using System.Linq;

namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager
{
    public class EmptyImportDelta : IImportDelta
    {
        /// <summary>
        /// Returning true agrees with the empty added and deleted line sets, so this delta never
        /// signals a change.
        /// </summary>
        public bool AreFilesEquals()
        {
            return true;
        }

        public IEnumerable<IDictionary<string, string>> GetAddedLines()
        {
            return Enumerable.Empty<IDictionary<string, string>>();
        }

        public IEnumerable<IDictionary<string, string>> GetAllLinesForCurrentFile()
        {
            return Enumerable.Empty<IDictionary<string, string>>();
        }

        public IEnumerable<IDictionary<string, string>> GetAllLinesForPreviousFile()
        {
            return Enumerable.Empty<IDictionary<string, string>>();
        }

        /// <summary>
        /// Each call allocates a new zero-length array rather than sharing one.
        /// </summary>
        public byte[] GetCurrentFileContent()
        {
            return new byte[0];
        }

        public string GetCurrentStreamContent()
        {
            return string.Empty;
        }

        public IEnumerable<IDictionary<string, string>> GetDeletedLines()
        {
            return Enumerable.Empty<IDictionary<string, string>>();
        }

        public byte[] GetPreviousFileContent()
        {
            return new byte[0];
        }

        public string GetPreviousStreamContent()
        {
            return string.Empty;
        }
    }
}
