/*
 * Inspects a software-update archive and fills a SoftwareUpdateFileContainer with an update type,
 * a version and any errors. AnalyzeSoftwareUpdate checks the archive, then AnalyzeContainer reads
 * a "version" entry line by line, matching "Product version:" and "Platform:" lines, with platform
 * text mapped to types through regexes built once from PlatformInFileAttribute. If that sets no
 * update info, candidates from the version parser are used, and for Windows analyze types the file
 * version is read from Itcswpm.exe or from a setup.exe or .msi inside a nested .lzh archive. After
 * each archive read the container stream is rewound to position zero for the next step.
 */
namespace Lantevan.WinNcc.Contracts
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using Lantevan.WinNcc.Contracts.Attributes;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Contracts.Exceptions;
    using Lantevan.WinNcc.Contracts.Properties;
    using Lantevan.WinNcc.Core;

    public class SoftwareUpdateAnalyzer
    {
        /// <summary>
        /// Filled once by the static constructor and only read afterwards.
        /// </summary>
        private static readonly Dictionary<Regex, SoftwareUpdateType> softwareUpdateTypeFormats;

        private readonly string versionFileName = "version";

        private readonly SoftwareUpdateVersionParser versionParser = new SoftwareUpdateVersionParser();

        /// <summary>
        /// Enum members without a PlatformInFileAttribute get no regex, so their platform text is
        /// never recognised; type.GetType() is the enum type, so GetField finds the member by its
        /// name, and the patterns are compiled and case-insensitive.
        /// </summary>
        static SoftwareUpdateAnalyzer()
        {
            softwareUpdateTypeFormats = new Dictionary<Regex, SoftwareUpdateType>();

            var updateTypes = Enum.GetValues(typeof(SoftwareUpdateType)).OfType<SoftwareUpdateType>();

            // получаем атрибуты форматов 
            foreach (var type in updateTypes)
            {
                var fInfo = type.GetType().GetField(type.ToString());
                var attribute = (PlatformInFileAttribute)fInfo.GetCustomAttributes(typeof(PlatformInFileAttribute), false).FirstOrDefault();
                if (attribute != null)
                {
                    var regex = new Regex(attribute.RegexPattern, RegexOptions.IgnoreCase | RegexOptions.Compiled);
                    softwareUpdateTypeFormats[regex] = type;
                }
            }
        }

        /// <summary>
        /// A container is returned even on failure: a corrupt archive yields type None, an empty
        /// version and one ArgumentError. The read stream opened here is passed to the container
        /// and not closed by this method.
        /// </summary>
        public SoftwareUpdateFileContainer AnalyzeSoftwareUpdate(FileInfo archiveFileInfo, SoftwareUpdateType offeredSoftwareUpdateType)
        {
            var container = new FileContainer(archiveFileInfo.Name, File.OpenRead(archiveFileInfo.FullName));
            var analyzedContainer = new SoftwareUpdateFileContainer(container.Name, container.Content, SoftwareUpdateType.None, string.Empty);

            if (!ArchiveHelper.CheckArchive(archiveFileInfo.FullName))
            {
                analyzedContainer.Errors.AddError("Archive is corrupted.", ExceptionType.ArgumentError);
                return analyzedContainer;
            }

            AnalyzeContainer(analyzedContainer, offeredSoftwareUpdateType);

            return analyzedContainer;
        }
        /// <summary>
        /// Writes the entry into a fresh GUID-named temp folder because FileVersionInfo reads from
        /// a file path, not a stream. Returns null for a null entry or a file without version
        /// information; the folder is deleted in finally whether reading succeeds or throws.
        /// </summary>
        private static string GetVersionFromFileContainer(FileContainer versionFile)
        {
            string version = null;
            var versionFolderPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

            try
            {
                Directory.CreateDirectory(versionFolderPath);

                if (versionFile != null)
                {
                    // Only the entry's file name is kept, and the resolved path must start with
                    // the temp folder plus a trailing separator; otherwise an
                    // InvalidOperationException is thrown before anything is written.
                    var versionFilePath = Path.GetFullPath(Path.Combine(versionFolderPath, Path.GetFileName(versionFile.Name)));
                    var versionFolderFullPath = Path.GetFullPath(versionFolderPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;

                    if (!versionFilePath.StartsWith(versionFolderFullPath, StringComparison.OrdinalIgnoreCase))
                    {
                        throw new InvalidOperationException("Invalid file name in archive: " + versionFile.Name);
                    }

                    using (var fs = File.Create(versionFilePath))
                    {
                        // save file to disk
                        versionFile.Content.Position = 0;
                        versionFile.Content.CopyTo(fs);
                        // The data is flushed and the stream closed before GetVersionInfo reads
                        // the file by its name.
                        fs.Flush();
                        fs.Close();

                        version = FileVersionInfo.GetVersionInfo(fs.Name).FileVersion;
                    }
                }
            }
            finally
            {
                if (Directory.Exists(versionFolderPath))
                {
                    Directory.Delete(versionFolderPath, true);
                }
            }

            return version;
        }

        /// <summary>
        /// Every exception from the three steps, including an UnmanagedCodeException rethrown by
        /// the Try methods, ends here as an ArgumentError on the container instead of propagating.
        /// The early return happens only when the version file set update info; otherwise
        /// SetVersion is still called with the unknown-version resource text after the fallbacks.
        /// </summary>
        private void AnalyzeContainer(SoftwareUpdateFileContainer analyzedContainer, SoftwareUpdateType offeredSoftwareUpdateType)
        {
            try
            {
                FindUpdateInfoInVersionFile(analyzedContainer, offeredSoftwareUpdateType);
                
                if (analyzedContainer.IsSetUpateInfo())
                {
                    return;
                }

                FindUpdateInfoInFileName(analyzedContainer, offeredSoftwareUpdateType);

                AnalyzeSpecificFileContent(analyzedContainer);
            }
            catch (Exception e)
            {
                analyzedContainer.Errors.AddError(e.Message, ExceptionType.ArgumentError);
            }

            analyzedContainer.SetVersion(Resources.SoftwareUpdateVersionIsUnknown);
        }

        /// <summary>
        /// Runs only for update types the parser knows, and only when their analyze types include
        /// Windows.
        /// </summary>
        private void AnalyzeSpecificFileContent(SoftwareUpdateFileContainer analyzedContainer)
        {
            // товарная версия обрабатывается только определенным образом
            if (!versionParser.ContainsSoftwareUpdateType(analyzedContainer.PossibleSoftwareUpdateType))
            {
                return;
            }

            var analyzeTypes = versionParser.GetSoftwareVersionAnalyzeTypes(analyzedContainer.PossibleSoftwareUpdateType);

            if (analyzeTypes.Any(type => type == SoftwareVersionAnalyzeType.Windows))
            {
                AnalyzeWindowsVersion(analyzedContainer);
            }
        }

        /// <summary>
        /// Itcswpm.exe is tried first; the setup fallback runs only when that yields no version, so
        /// a version found there is not replaced here.
        /// </summary>
        private void AnalyzeWindowsVersion(SoftwareUpdateFileContainer analyzedContainer)
        {
            string version;
            
            if (TryGetVersionFromItcswpm(analyzedContainer, out version))
            {
                analyzedContainer.Version = version;
                return;
            }

            if (TryGetVersionFromSetup(analyzedContainer, out version))
            {
                analyzedContainer.Version = version;
            }
        }

        /// <summary>
        /// Picks one type for a "Platform:" line. Example: candidates [A, B], parser yields [B, C]:
        /// offered C gives C, offered A gives B, the first parsed; an empty parser result gives A.
        /// A single candidate, including None, is returned without parsing.
        /// </summary>
        private SoftwareUpdateType FindSoftwareUpdateType(SoftwareUpdateFileContainer analyzedContainer, SoftwareUpdateType offeredSoftwareUpdateType, List<SoftwareUpdateType> types)
        {
            if (types.Count == 1) 
            {
                return types.First();
            }

            var analyzedTypes = versionParser.Parse(analyzedContainer).ToList();

            if (!analyzedTypes.Any()) 
            {
                return types.First();
            }

            var item = analyzedTypes.FirstOrDefault(x => x.Type == offeredSoftwareUpdateType);
            if (item != null) 
            {
                return item.Type;
            }

            return analyzedTypes.First().Type;
        }

        /// <summary>
        /// A line without "Platform: " yields [None]; the text after it may match several regexes.
        /// </summary>
        private List<SoftwareUpdateType> FindSoftwareUpdateTypesInFile(string line)
        {
            var match = Regex.Match(line, @"^Platform:\s(?<platform>.+)$", RegexOptions.Compiled);

            if (!match.Success)
            {
                return new List<SoftwareUpdateType> { SoftwareUpdateType.None };
            }

            return ParseSoftwareUpdateTypes(match.Groups["platform"].Value);
        }

        /// <summary>
        /// Prefers the parser entry whose type equals the offered type, else the first one; an
        /// empty result leaves the container untouched.
        /// </summary>
        private void FindUpdateInfoInFileName(SoftwareUpdateFileContainer analyzedContainer, SoftwareUpdateType offered)
        {
            var types = versionParser.Parse(analyzedContainer).ToList();

            if (!types.Any())
            {
                return;
            }

            var item = types.FirstOrDefault(x => x.Type == offered);

            if (item != null)
            {
                analyzedContainer.SetSoftwareUpdateType(item.Type);
                analyzedContainer.SetVersion(item.Version);

                return;
            }

            var first = types.First();

            analyzedContainer.SetSoftwareUpdateType(first.Type);
            analyzedContainer.SetVersion(first.Version);
        }

        /// <summary>
        /// Reading stops at the first empty line or end of stream. Every line, even one matching
        /// neither pattern, passes its version (empty if none) and type (None if none) to the
        /// setters, in line order. The finally block rewinds the archive stream even if extraction
        /// throws.
        /// </summary>
        private void FindUpdateInfoInVersionFile(SoftwareUpdateFileContainer analyzedContainer, SoftwareUpdateType offeredSoftwareUpdateType)
        {
            try
            {
                var versionFile = ArchiveHelper.ExtractFile(analyzedContainer, versionFileName);

                if (versionFile != null)
                {
                    var reader = new StreamReader(versionFile.Content);
                    string line;

                    while (!string.IsNullOrEmpty(line = reader.ReadLine()))
                    {
                        string version = FindVersionInFile(line);

                        List<SoftwareUpdateType> types = FindSoftwareUpdateTypesInFile(line);

                        SoftwareUpdateType softwareUpdateType = FindSoftwareUpdateType(analyzedContainer, offeredSoftwareUpdateType, types);

                        analyzedContainer.SetVersion(version);
                        analyzedContainer.SetSoftwareUpdateType(softwareUpdateType);
                    }

                    versionFile.Content.Position = 0;
                }
            }
            finally
            {
                analyzedContainer.Content.Position = 0;
            }
        }

        /// <summary>
        /// Example: "Product version: 4.2" returns "4.2"; any other line returns an empty string.
        /// </summary>
        private string FindVersionInFile(string line)
        {
            var match = Regex.Match(line, @"^Product\sversion:\s(?<version>.+)$", RegexOptions.Compiled);
            if (match.Success)
            {
                return match.Groups["version"].Value;
            }

            return string.Empty;
        }

        /// <summary>
        /// The platform text is trimmed before matching; each matching regex adds its type, and an
        /// empty result becomes [None], so callers always get at least one entry.
        /// </summary>
        private List<SoftwareUpdateType> ParseSoftwareUpdateTypes(string platform)
        {
            var types = new List<SoftwareUpdateType>();

            foreach (var regex in softwareUpdateTypeFormats.Keys)
            {
                if (regex.IsMatch(platform.Trim()))
                {
                    types.Add(softwareUpdateTypeFormats[regex]);
                }
            }

            if (!types.Any())
            {
                types.Add(SoftwareUpdateType.None);
            }

            return types;
        }

        /// <summary>
        /// The entry name must equal "Itcswpm.exe" exactly, including case. UnmanagedCodeException
        /// is rethrown unlogged; other failures are logged under "SoftwareUpdating" and give false,
        /// as does a missing entry.
        /// </summary>
        private bool TryGetVersionFromItcswpm(SoftwareUpdateFileContainer analyzedContainer, out string version)
        {
            version = null;

            try
            {
                var container = ArchiveHelper.ExtractArchive(analyzedContainer).FirstOrDefault(file => file.Name == "Itcswpm.exe");
                
                version = GetVersionFromFileContainer(container);
                
                return version != null;
            }
            catch (UnmanagedCodeException)
            {
                throw;
            }
            catch (Exception e)
            {
                WinNccLogger.WriteError(e, "SoftwareUpdating");
                return false;
            }
            finally
            {
                analyzedContainer.Content.Position = 0;
            }
        }

        /// <summary>
        /// Takes the first .lzh entry, then inside it the first setup.exe or .msi entry, both
        /// compared case-insensitively; if either is missing, the null container makes the result
        /// false.
        /// </summary>
        private bool TryGetVersionFromSetup(SoftwareUpdateFileContainer analyzedContainer, out string version)
        {
            version = null;

            try
            {
                var subcontainer = ArchiveHelper.ExtractArchive(analyzedContainer).FirstOrDefault(file => file.Name.EndsWith(".lzh", StringComparison.OrdinalIgnoreCase));
                
                FileContainer versionContainer = null;
                
                if (subcontainer != null)
                {
                    versionContainer = ArchiveHelper.ExtractArchive(subcontainer).FirstOrDefault(file =>
                            file.Name.Equals("setup.exe", StringComparison.OrdinalIgnoreCase) || file.Name.EndsWith(".msi", StringComparison.OrdinalIgnoreCase));
                }

                version = GetVersionFromFileContainer(versionContainer);
                return version != null;
            }
            catch (UnmanagedCodeException)
            {
                throw;
            }
            catch (Exception e)
            {
                WinNccLogger.WriteError(e, "SoftwareUpdating");
                return false;
            }
            finally
            {
                analyzedContainer.Content.Position = 0;
            }
        }
    }
}
