/*
 * Returns the folder holding the executing assembly's file, recomputed on every read.
 */
using System.IO;
using System.Reflection;

namespace Lantevan.WinNcc.Contracts
{
    public static class FileSystemHelper
    {
        /// <summary>
        /// Получает директорию исполняемой сборки
        /// </summary>
        public static string ExecutingAsemblyPath
        {
            get
            {
                // GetExecutingAssembly resolves to the assembly containing this class, which may
                // differ from the application's startup assembly.
                return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            }
        }
    }
}
