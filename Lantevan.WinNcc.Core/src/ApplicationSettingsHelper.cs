namespace Lantevan.WinNcc.Core
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Runtime.Serialization;
    using System.Threading;
    using System.Windows.Markup;
    using System.Xml;
    using System.Xml.Serialization;

    /// <summary> Помощник по работе с настройкам приложения</summary>
    public static class ApplicationSettingsHelper
    {        
        /// <summary> Имя каталога с настройками системы </summary>
        public static readonly string ApplicationSettingsCatalog;

        /// <summary> Имя файла с настройками экрана входа в систему </summary>
        public static readonly string LoginSettingFileName;

        /// <summary>
        /// Имя файла с настройками splash screen
        /// </summary>
        public static readonly string SplashScreenSettings;

        /// <summary>
        /// Runs once, on first use of the class, so every save and load can assume the catalog
        /// exists. If CreateDirectory throws, the type initializer fails and each later access
        /// throws TypeInitializationException.
        /// </summary>
        static ApplicationSettingsHelper()
        {
            ApplicationSettingsCatalog = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                @"LanteVan\ViPNet Administrator\NCC\Client\ApplicationSettings");

            // GetCulturedFileName matches these two names exactly, so these files are shared by
            // all UI languages.
            LoginSettingFileName = "LoginPresenter.xml";
            SplashScreenSettings = "SplashScreenSettings.xml";

            if (!Directory.Exists(ApplicationSettingsCatalog))
            {
                Directory.CreateDirectory(ApplicationSettingsCatalog);
            }
        }

        /// <summary> Сериализует бинарные настройки </summary>
        /// <typeparam name="T">Тип настроек</typeparam>
        /// <param name="binarySettings">Сериализуемые настройки</param>
        /// <param name="fileName">Имя файла настроек </param>
        public static void SaveBinarySettings<T>(T binarySettings, string fileName) where T : class
        {
            // An empty or whitespace name skips the save without logging anything.
            if (string.IsNullOrWhiteSpace(fileName))
            {
                return;
            }

            try
            {
                using (var stream = new FileStream(GetFilePath(fileName), FileMode.Create, FileAccess.Write))
                {
                    stream.SetLength(0);
                    // DataContractSerializer writes XML to the stream. LoadBinarySettings must
                    // read the file with the same T.
                    var serializer = new DataContractSerializer(typeof(T));
                    serializer.WriteObject(stream, binarySettings);
                }
            }
            catch (Exception ex)
            {
                // All failures are logged and swallowed, so the caller cannot tell whether the
                // file was written.
                WinNccLogger.WriteError(ex, "Presentation");
            }
        }

        /// <summary> Сериализует настройки </summary>
        /// <typeparam name="T">Тип настроек</typeparam>
        /// <param name="settings">Сериализуемые настройки</param>
        /// <param name="fileName">Имя файла настроек </param>
        public static void SaveSettings<T>(T settings, string fileName) where T : class
        {
            if (string.IsNullOrWhiteSpace(fileName))
            {
                return;
            }

            try
            {
                using (var stream = new FileStream(GetFilePath(fileName), FileMode.Create, FileAccess.Write))
                {
                    stream.SetLength(0);
                    // XmlSerializer needs a public T with a parameterless constructor.
                    // LoadSettings must use the same T.
                    var serializer = new XmlSerializer(typeof(T));
                    serializer.Serialize(stream, settings);
                }
            }
            catch (Exception ex)
            {
                WinNccLogger.WriteError(ex, "Presentation");
            }
        }

        /// <summary> Сериализует настройки xaml объекта </summary>
        /// <typeparam name="T">Тип настроек</typeparam>
        /// <param name="xamlModel">Сериализуемый xaml объект</param>
        /// <param name="fileName">Имя файла настроек </param>
        public static void SaveXamlSettings<T>(T xamlModel, string fileName) where T : class, INotifyPropertyChanged
        {
            if (string.IsNullOrWhiteSpace(fileName))
            {
                return;
            }

            try
            {
                using (var stream = new FileStream(GetFilePath(fileName), FileMode.Create, FileAccess.Write))
                {
                    stream.SetLength(0);
                    // The writer is disposed before the stream, which flushes its buffered output
                    // into the file.
                    using (XmlWriter writer = XmlWriter.Create(stream))
                    {
                        // Expression mode writes bindings and other expressions as markup instead
                        // of their evaluated values.
                        var settings = new XamlDesignerSerializationManager(writer)
                        {
                            XamlWriterMode = XamlWriterMode.Expression
                        };
                        XamlWriter.Save(xamlModel, settings);
                    }
                }
            }
            catch (Exception ex)
            {
                WinNccLogger.WriteError(ex, "Presentation");
            }
        }

        /// <summary> Подгружает бинарные настройки </summary>
        /// <typeparam name="T">Тип настроек</typeparam>
        /// <param name="fileName">Имя файла настроек </param>
        /// <returns>Настройки приложения</returns>
        public static T LoadBinarySettings<T>(string fileName) where T : class
        {
            // Null covers three cases: an empty name, a missing file and a failed read.
            if (!ShouldLoadSetting(fileName))
            {
                return null;
            }

            try
            {
                using (var stream = new FileStream(GetFilePath(fileName), FileMode.Open, FileAccess.Read))
                {
                    var serializer = new DataContractSerializer(typeof(T));
                    // If the stored object is not a T, "as" yields null. Unlike a read failure,
                    // this case leaves the file in place.
                    return serializer.ReadObject(stream) as T;
                }
            }
            catch (Exception ex)
            {
                // A file that fails to read is deleted, so the next load returns null and the next
                // save writes a fresh file. If Delete itself throws, that exception escapes and
                // the error is not logged.
                File.Delete(GetFilePath(fileName));
                WinNccLogger.WriteError(ex, "Presentation");
            }

            return null;
        }

        /// <summary> Подгружает настройки </summary>
        /// <typeparam name="T">Тип настроек</typeparam>
        /// <param name="fileName">Имя файла настроек </param>
        /// <returns>Настройки приложения</returns>
        public static T LoadSettings<T>(string fileName) where T : class
        {
            if (!ShouldLoadSetting(fileName))
            {
                return null;
            }

            try
            {
                using (var stream = new FileStream(GetFilePath(fileName), FileMode.Open, FileAccess.Read))
                {
                    var serializer = new XmlSerializer(typeof(T));
                    return serializer.Deserialize(stream) as T;
                }
            }
            catch (Exception ex)
            {
                File.Delete(GetFilePath(fileName));
                WinNccLogger.WriteError(ex, "Presentation");
            }

            return null;
        }

        /// <summary> Подгружает настройки </summary>
        /// <typeparam name="T">Тип настроек</typeparam>
        /// <param name="fileName">Имя файла настроек </param>
        /// <returns>Настройки приложения</returns>
        public static T LoadXamlSettings<T>(string fileName) where T : class, INotifyPropertyChanged
        {
            if (!ShouldLoadSetting(fileName))
            {
                return null;
            }

            try
            {
                using (var stream = new FileStream(GetFilePath(fileName), FileMode.Open, FileAccess.Read))
                {
                    // Returns null when the root object of the markup is not a T.
                    return XamlReader.Load(stream) as T;
                }
            }
            catch (Exception ex)
            {
                File.Delete(GetFilePath(fileName));
                WinNccLogger.WriteError(ex, "Presentation");
            }

            return null;
        }

        /// <summary>
        /// The path is used as given, with no language suffix and no catch. Exceptions reach the
        /// caller, and the file is never deleted.
        /// </summary>
        public static T LoadXamlSettingsByFullPath<T>(string fileName) where T : class, INotifyPropertyChanged
        {
            using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                return XamlReader.Load(stream) as T;
            }
        }

        /// <summary> Проверяет, сужествует ли данный файл настроек </summary>
        /// <param name="fileName">Имя файла настроек </param>
        /// <returns>Возвращает true, если файл существует, иначе false</returns>
        public static bool IsFileExist(string fileName)
        {
            string filePath = Path.Combine(ApplicationSettingsCatalog, GetCulturedFileName(fileName));
            return File.Exists(filePath);
        }

        /// <summary> Возвращает имя файла в формате &ltимя файла&gt_&ltид языка&gt.&ltрасширение&gt</summary>
        /// <param name="fileName">Имя файла настроек</param>
        /// <returns>Преобразованное имя файла</returns>
        private static string GetCulturedFileName(string fileName)
        {
            // A name without an extension gets no suffix, so it is shared by all cultures. With UI
            // LCID 1033, "Grid.xml" becomes "Grid_1033.xml", while "Grid" stays "Grid".
            if (!Path.HasExtension(fileName))
            {
                return fileName;
            }

            // GetFileNameWithoutExtension drops any directory part, so only the bare name ends up
            // in the catalog.
            string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(fileName);
            string extension = Path.GetExtension(fileName);
            // The UI culture decides the file, so settings saved under one UI language are not
            // seen under another.
            int languageId = Thread.CurrentThread.CurrentUICulture.LCID;

            if (fileName == LoginSettingFileName || fileName == SplashScreenSettings)
            {
                return fileNameWithoutExtension + extension;
            }

            return fileNameWithoutExtension + "_" + languageId + extension;
        }

        /// <summary> Возвращает имя файла настроек </summary>
        /// <param name="fileName">Имя файла настроек </param>
        /// <returns>Имя файла настроек</returns>
        private static string GetFilePath(string fileName)
        {
            return Path.Combine(ApplicationSettingsCatalog, GetCulturedFileName(fileName));
        }

        /// <summary>Проверяет, есть ли данный файл с настройками</summary>
        /// <param name="fileName">Имя файла с настройками</param>
        /// <returns>Сужствует ли файл с настройками</returns>
        private static bool ShouldLoadSetting(string fileName)
        {
            // The culture suffix is applied before the empty check, which gives the same path that
            // GetFilePath builds.
            fileName = GetCulturedFileName(fileName);

            return !string.IsNullOrWhiteSpace(fileName) &&
                        File.Exists(Path.Combine(ApplicationSettingsCatalog, fileName));
        }
    }
}
