namespace Lantevan.WinNcc.FileWatcher
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using System.Timers;

    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Interfaces;
    using Lantevan.WinNcc.Core;
    using Lantevan.WinNcc.FileWatcher.Attributes;
    using Lantevan.WinNcc.FileWatcher.Parsers;
    using Lantevan.WinNcc.ServiceLocation;

    using Unity;

    using Properties;

    /// <summary>
    /// An implementation of a file watcher
    /// </summary>
    public class FileWatcher : IFileWatcher, IDisposable
    {
        /// <summary>
        /// Время для таймера, в миллисекундах
        /// </summary>
        private const int FilesCheckInternalInMilliseconds = 500;

        /// <summary>
        /// Интервал (в секундах) для определения изменения пути к наблюдаемому каталогу
        /// </summary>
        private const int PathChangingCheckInternalInSeconds = 60;

        /// <summary>
        /// Словарь - содержит все парсеры с соответствующими масками
        /// </summary>
        private static readonly Dictionary<string, List<ParserInfo>> Parsers =
            new Dictionary<string, List<ParserInfo>>();

        /// <summary>
        /// Имена файлов, которые больше не обрабатываются
        /// </summary>
        private readonly HashSet<string> filesToIgnore = new HashSet<string>();

        /// <summary>
        /// The state service is resolved when the instance is created, so the service locator must
        /// already be configured at that point.
        /// </summary>
        private readonly IServerStateService stateService = ServiceLocator.Current.Resolve<IServerStateService>();

        /// <summary>
        /// Словарь "тег"->"путь назначения"
        /// </summary>
        private IDictionary<string, string> destinationPaths;

        /// <summary>
        /// Путь к наблюдаемому каталогу
        /// </summary>
        private string pathToWatch;

        /// <summary>
        /// Таймер проверки файлов
        /// </summary>
        private System.Timers.Timer timer;

        /// <summary>
        /// Признак использования транспортного каталога
        /// </summary>
        private bool useTransportCatalog;

        /// <summary>
        /// Признак того, разбор корректно остановлен или прерван.
        /// </summary>
        private bool isDisposed = true;

        /// <summary>
        /// Когда проходила предыдущая проверка изменения пути к наблюдаемому каталогу
        /// </summary>
        private DateTime lastPathChangingCheck = DateTime.MinValue;

        /// <summary>
        /// Static initializer - initializes parsers
        /// </summary>
        static FileWatcher()
        {
            // Parsers are found once per process by scanning this assembly for
            // FileParserAttribute, so a parser class must live in this assembly to be registered.
            foreach (var parserType in
                Assembly.GetExecutingAssembly()
                    .GetTypes()
                    .Where(type => type.GetCustomAttributes(typeof(FileParserAttribute), true).Any()))
            {
                var parserTypeAttributes =
                    parserType.GetCustomAttributes(typeof(FileParserAttribute), true).Cast<FileParserAttribute>();
                // A class may carry several attributes, so one parser type can be registered under
                // several masks, each with its own tag.
                foreach (var attribute in parserTypeAttributes)
                {
                    if (!Parsers.ContainsKey(attribute.FileMask))
                    {
                        Parsers[attribute.FileMask] = new List<ParserInfo>();
                    }

                    // Parsers for the same mask are kept in discovery order, and ParseFile tries
                    // them in that order.
                    Parsers[attribute.FileMask].Add(new ParserInfo(parserType, attribute.Tag));
                }
            }
        }

        /// <summary>
        /// Событие: парсинг файла завершен
        /// </summary>
        public event EventHandler<FileParsingCompleteEventArgs> OnParsingComplete;

        /// <summary>
        /// Gets пути назначения, собранные из различных источников
        /// </summary>
        public IReadOnlyDictionary<string, string> DestinationPaths
        {
            get
            {
                // A new read-only wrapper is built on each call; it reflects later changes to the
                // underlying dictionary. Before Start the field is null.
                return new System.Collections.ObjectModel.ReadOnlyDictionary<string, string>(this.destinationPaths);
            }
        }

        /// <summary>
        /// Gets каталог, в который при разборе будут перениматься все созданные пакеты.
        /// </summary>
        public string PackageDirectory { get; private set; }

        /// <summary>
        /// Gets каталог, в который поначалу помещаются все битые конверты.
        /// </summary>
        public string CorruptedDirectory { get; private set; }

        /// <summary>
        /// Gets путь назначения для дальнейшей обработки разобранных файлов 
        /// </summary>
        private string DestinationPath { get; set; }

        /// <summary>
        /// Сбрасывает парсер в первоначальное состояние
        /// </summary>
        public void Dispose()
        {
            // The isDisposed flag starts as true, so disposing a watcher that was never started
            // does nothing.
            if (!this.isDisposed)
            {
                this.Stop();
            }
        }

        /// <summary>
        /// Запускает наблюдение за каталогом.
        /// </summary>
        /// <param name="pathToWatch">Путь к наблюдаемому каталогу</param>
        /// <param name="destinationPath">Путь к каталогу для парсинга</param>
        /// <param name="useTranspCatalog">Признак использования транспортного каталога при автоизменении пути для наблюдения</param>
        /// <param name="packageDirectory">Каталог, в который при разборе будут перениматься все созданные пакеты</param>
        /// <param name="corruptedDirectory">Каталог, в который поначалу помещаются все битые конверты</param>
        /// <param name="destinationPaths">Cловарь "тег"->"путь назначения"
        /// Внимание, если при разборе файла будет не найден соответствующий тег,
        /// то используем destinationPath.</param>
        public void Start(
            string pathToWatch,
            string destinationPath,
            bool useTranspCatalog,
            string packageDirectory,
            string corruptedDirectory,
            IDictionary<string, string> destinationPaths)
        {
            // Initializing - the very first instruction is required - in order to now allow parsing in threads
            this.isDisposed = false;

            // Set all the required paths for parsing
            this.destinationPaths = destinationPaths ?? new Dictionary<string, string>();
            // All paths must be assigned before CreateWorkPaths, because it reads every one of
            // them.
            this.PackageDirectory = packageDirectory;
            this.CorruptedDirectory = corruptedDirectory;
            this.useTransportCatalog = useTranspCatalog;
            this.DestinationPath = destinationPath;
            this.pathToWatch = pathToWatch;

            // Подготавливаем ВСЕ пути, необходимые для парсинга файлов: если таковых каталогов не существует - создаем их
            this.CreateWorkPaths();

            // Создание и запуск таймера таймера
            this.timer = new System.Timers.Timer();
            // The handler is attached before the interval is set and the timer is started, so the
            // first tick comes about 500 ms after Start.
            this.timer.Elapsed += this.CheckAll;
            this.timer.Interval = FilesCheckInternalInMilliseconds;

            // Запускаем сторожевой таймер
            this.timer.Start();
        }

        /// <summary>
        /// Останавливает работу парсера
        /// </summary>
        public void Stop()
        {
            // Останавливаем работу парсера
            this.isDisposed = true;

            // Если таймер существует - очищаем (по совместительству - останавливаем его)
            if (this.timer != null)
            {
                // Disposing the timer also stops it; the field is nulled so a second Stop skips
                // this block.
                this.timer.Dispose();
                this.timer = null;
            }
        }

        /// <summary>
        /// Writes the statistics.
        /// </summary>
        /// <param name="file">The file.</param>
        private static void WriteStatistics(string file)
        {
            // One pulse is recorded per file found on each pass, including files that later turn
            // out to be locked or unparsable.
            var controller = ServiceLocator.Current.Resolve<IStatisticsController<StatisticsKeyForFileWatcher>>();
            controller.Pulse(Path.GetFileName(file), StatisticsKeyForFileWatcher.GetCtlInFileWatcher);
        }

        /// <summary>
        /// Изменяет путь наблюдения - если существует необходимость
        /// </summary>
        private void ChangePathToWatchIfRequired()
        {
            // Если необходимо автоизменение пути (UseTransportCatalog = True) и прошло достаточно времени с предыдущей проверки
            if (this.useTransportCatalog && this.lastPathChangingCheck.AddSeconds(PathChangingCheckInternalInSeconds) < DateTime.Now)
            {
                // An empty result means the lookup failed, and the current path is kept.
                var transportCatalog = this.GetTransportCatalog();
                if (!string.IsNullOrWhiteSpace(transportCatalog)
                    && string.Compare(this.pathToWatch, transportCatalog, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    this.LogInfo($"Path to watch changed: {transportCatalog}");
                    this.pathToWatch = transportCatalog;
                }

                // The check time is recorded even when the path did not change or the lookup
                // failed, so the next lookup waits another 60 seconds.
                this.lastPathChangingCheck = DateTime.Now;
            }
        }

        /// <summary>
        /// Метод-таймер, отвечает за проверку парсинга файлов
        /// </summary>
        /// <param name="sender">отправитель события</param>
        /// <param name="e">Аргументы события</param>
        private void CheckAll(object sender, ElapsedEventArgs e)
        {
            // While parsing - disable the timer - in order to avoid the recursion
            this.timer.Enabled = false;
            // Any exception is logged and swallowed, so the timer is always re-enabled and
            // watching continues.
            try
            {
                // Re-pointing the watched folder before scanning lets this same pass already use
                // the new path.
                this.ChangePathToWatchIfRequired();
                this.CheckFiles();
            }
            catch (Exception ex)
            {
                this.LogError(ex);
            }

            // Restore the timer
            this.timer.Enabled = true;
        }

        /// <summary>
        /// проверка, валиден ли файл (его формат) 
        /// и если валиден - запускаем его разбор
        /// </summary>
        /// <param name="filePath">полное пусть файла</param>
        /// <param name="mask">маска файла</param>
        private void CheckFile(string filePath, string mask)
        {
            this.LogInfo($"Начало обработки файла: {filePath}");

            // Проверка файла - чтобы он не был одним из уже "наблюдаемых"
            if (this.filesToIgnore.Contains(filePath))
            {
                this.LogInfo($"Файл находится в списке игнорируемых, ничего не делаем: {filePath}");
                return;
            }

            var lockAcquired = false;
            try
            {
                // A file still held open by a writer is skipped and retried on a later tick.
                if (this.IsFileLocked(filePath))
                {
                    this.LogInfo($"Файл залочен: {filePath}");
                    return;
                }

                // A server-wide block is taken for the whole parse; on failure the file is left in
                // place and retried, after a 1 s pause.
                if (!this.stateService.EnableServerBlock(
                    Resources.CouldNotAcquireLockWhileEnvelopeProcessing, Guid.Empty, Guid.Empty, false, 5000))
                {
                    WinNccLogger.WriteDebug("Не удалось получить блокировку при обработке файла: " + filePath, "FileWatcher");
                    Thread.Sleep(1000);
                    return;
                }

                // The flag is set only after the block is granted, so finally never clears a block
                // this call does not own.
                lockAcquired = true;

                this.ParseFile(filePath, mask);

                this.LogInfo($"Обработка файла успешно закончена: {filePath}");
            }
            catch (Exception ex)
            {
                // Делаем соответствующую запись в лог
                this.LogError($"Ошибка при обработке файла: {filePath}");
                this.LogError(ex);
            }
            finally
            {
                if (lockAcquired)
                {
                    this.stateService.ClearServerBlock();
                }
            }
        }

        /// <summary>
        /// Проверка файлов - находятся ли они в каталоге наблюдения
        /// </summary>
        private void CheckFiles()
        {
            // The masks are copied to an array before scanning.
            var masks = Parsers.Keys.ToArray();

            foreach (var mask in masks)
            {
                // Files are taken in order of creation time, so older envelopes are handled first
                // within each mask.
                var filesInfo = new DirectoryInfo(this.pathToWatch)
                    .EnumerateFiles(mask, SearchOption.TopDirectoryOnly)
                    .OrderBy(x => x.CreationTime)
                    .Select(x => x.FullName);

                // Files marked as ignored are excluded here, and CheckFile checks the ignore list
                // again as well.
                var files = filesInfo.Except(this.filesToIgnore).ToList();

                if (files.Any())
                {
                    this.LogInfo($"Files for mask {mask}: {files.Count}");
                }

                foreach (var file in files)
                {
                    WriteStatistics(file);
                    // Проверяем - файл, и, если он валиден - производим парсинг
                    this.CheckFile(file, mask);
                }
            }
        }

        /// <summary>
        /// Создает все директории, необходимые для разбора
        /// </summary>
        private void CreateWorkPaths()
        {
            // Only destination paths are de-duplicated; the four fixed directories are appended as
            // they are, and blank entries are skipped below.
            var paths =
                this.DestinationPaths.Values.Distinct(StringComparer.InvariantCultureIgnoreCase)
                    .Concat(
                        new[] { this.pathToWatch, this.DestinationPath, this.PackageDirectory, this.CorruptedDirectory });
            foreach (var path in paths)
            {
                // Если путь не пустой и каталог не существует
                if (!string.IsNullOrWhiteSpace(path) && !Directory.Exists(path))
                {
                    this.LogInfo($"Started creating directory: {path}");
                    Directory.CreateDirectory(path);
                    this.LogInfo($"Ended creating directory: {path}");
                }
            }
        }

        /// <summary>
        /// Gets путь назначения из словаря DestinationPaths по тегу.
        /// В случае если тег отсутствует - используем путь назначения по умолчанию (DestinationPath).
        /// </summary>
        /// <param name="parserTag">тег парсера</param>
        /// <returns>путь назначения для данного файла</returns>
        private string GetDestinationPath(string parserTag)
        {
            // A null or unknown tag falls back to the default destination path.
            if (parserTag == null || !this.destinationPaths.ContainsKey(parserTag))
            {
                return this.DestinationPath;
            }

            return this.destinationPaths[parserTag];
        }

        /// <summary>
        /// возвращает входной транспортный каталог
        /// </summary>
        /// <returns> входной транспортный каталог или пустая строка при ошибке</returns>
        private string GetTransportCatalog()
        {
            try
            {
                return TransportCatalogManager.GetInputTransportCatalogPath();
            }
            catch (Exception ex)
            {
                WinNccLogger.WriteError(ex, "FileWatcher");
                return string.Empty;
            }
        }

        /// <summary>
        /// Проверяет залочен ли файл (для Управляющих конвертов - список файлов в архивах)
        /// </summary>
        /// <param name="filePath"> путь к файлу</param>
        /// <returns> залочен ли файл (для Управляющих конвертов - список файлов в архивах)</returns>
        private bool IsFileLocked(string filePath)
        {
            try
            {
                // Opening with FileShare.None fails with IOException while any other handle is
                // open, which is taken as a sign that the file is still being written.
                using (FileStream fileStream = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    fileStream.Close();
                }

                return false;
            }
            catch (IOException)
            {
                // Only IOException counts as locked; other errors, such as missing access rights,
                // propagate to CheckFile.
                return true;
            }
        }

        /// <summary>
        /// Логирует ошибку
        /// </summary>
        /// <param name="text"> текст для лога</param>
        private void LogError(string text)
        {
            WinNccLogger.WriteError(text, "FileWatcher");
        }

        /// <summary>
        /// Логирует ошибку
        /// </summary>
        /// <param name="exception"> текст ошибки</param>
        private void LogError(Exception exception)
        {
            WinNccLogger.WriteError(exception, "FileWatcher");
        }

        /// <summary>
        /// Логирует информацию
        /// </summary>
        /// <param name="text"> информация для логирования</param>
        private void LogInfo(string text)
        {
            WinNccLogger.WriteDebug(text, "FileWatcher");
        }

        /// <summary>
        /// Запуск обработки файла определенными парсерами
        /// </summary>
        /// <param name="filePath"> Путь файла</param>
        /// <param name="mask"> Маска файла</param>
        private void ParseFile(string filePath, string mask)
        {
            this.LogInfo($"Начало парсинга файла: {filePath}");

            // Делаем цикл для каждого парсера
            ParseFileResult result = new ParseFileResult { Success = false };
            var doNothingParserActionPresents = false;
            // The parsers for this mask are tried in turn until one deletes the file or moves it
            // aside.
            foreach (var parserInfo in Parsers[mask])
            {
                // получаем путь назначения из словаря DestinationPaths по тегу
                string destinationPath = this.GetDestinationPath(parserInfo.Tag);

                try
                {
                    // получаем парсер необходимого типа
                    var fileParser = (IFileParser)ServiceLocator.Current.Resolve(parserInfo.ParserType);

                    // Очередегого парсера создаем каждый раз
                    result = fileParser.ParseFile(filePath, destinationPath, this.PackageDirectory);
                }
                catch (Exception ex)
                {
                    this.LogError($"Файл {filePath}: ошибка во время обработки парсером {parserInfo.ParserType.Name}");
                    this.LogError(ex);
                    // A parser that throws is skipped, and the next one is tried.
                    continue;
                }

                // A file is deleted either on success or when a failing parser asks for deletion;
                // either way no further parser sees it.
                if (result.Success || result.EnvelopeAnalyzerAction.HasFlag(EnvelopeAnalyzerAction.Delete))
                {
                    // Если парсинг прошел успешен - удаляем файл
                    // или если разобрался - но нужно удалить
                    this.DeleteFileForParse(filePath);
                    break;
                }

                if (result.EnvelopeAnalyzerAction.HasFlag(EnvelopeAnalyzerAction.SaveAsCorrupted))
                {
                    // Если парсинг не удался, но не игнорируем - переносим файл в каталог битых конвертов - см параметр.
                    this.SaveAsCorrupted(filePath);

                    // затем останавливаем парсинг этого файла - дойдем до конца с одним парсером - это конец
                    break;
                }

                // DoNothing from any parser is remembered, so the file can be ignored once no
                // parser has handled it.
                if (result.EnvelopeAnalyzerAction.HasFlag(EnvelopeAnalyzerAction.DoNothing))
                {
                    doNothingParserActionPresents = true;
                }

                // В противном случае - переходим к разбору с следующим парсером
                // Если все парсеры закончились - файл не парсится ничем - и делать с ним ничего не надо
            }

            // Only the last parser's result is checked here. A file that every parser skipped is
            // added to the ignore list and is not read again until the process restarts.
            if (!result.Success)
            {
                if (doNothingParserActionPresents)
                {
                    // Мы ничего не сделали с файлом - добавим его в белый список - чтобы не обрабатывать каждый раз
                    // Если бы мы выше удалили файл - то этого не произойдет
                    this.LogInfo($"Ничего не делаем с файлом: {filePath}");
                    this.filesToIgnore.Add(filePath);
                }
            }

            // Если какой-то пакет был распарсен - вызываем событие
            if (result.Success)
            {
                this.LogInfo($"Файл успешно распарсен: {filePath}");
            }
            else
            {
                this.LogError($"Не удалось распарсить файл: {filePath}");
            }

            // The event is raised for every parsed file, whether parsing succeeded or failed, and
            // it runs on the timer thread.
            this.RaiseParsingCompleteEvent(filePath, result);
        }

        /// <summary>
        /// сохраняем файл в каталоге битых конвертов
        /// </summary>
        /// <param name="filePath">путь к файлу</param>
        private void SaveAsCorrupted(string filePath)
        {
            try
            {
                // Снимаем запрет на операции с атрибутами файла
                File.SetAttributes(filePath, FileAttributes.Normal);

                var fileInfo = new FileInfo(filePath);
                var newName = Path.Combine(this.CorruptedDirectory, fileInfo.Name);
                // Copying with overwrite and then deleting moves the file; a file of the same name
                // already in the corrupted folder is replaced.
                fileInfo.CopyTo(newName, true);
                fileInfo.Delete();

                // Делаем соответствующую запись в лог
                WinNccLogger.WriteInformation(
                    $"Файл {fileInfo.Name} перемещен в папку с битыми конвертами.", 
                    "FileWatcher");
            }
            catch (Exception ex)
            {
                // If the move fails, the file stays in the watched folder and is picked up again
                // on the next pass.
                WinNccLogger.WriteError(ex, "FileWatcher");
            }
        }

        /// <summary>
        /// Вызывает событие завершения разбора файла
        /// </summary>
        /// <param name="filePath">Путь до файла</param>
        /// <param name="result">Результат разбора файла</param>
        private void RaiseParsingCompleteEvent(string filePath, ParseFileResult result)
        {
            // The delegate is copied first, so a handler that unsubscribes at the same moment
            // cannot leave a null reference here.
            var handler = this.OnParsingComplete;
            if (handler != null)
            {
                handler(this, new FileParsingCompleteEventArgs(filePath, result, filePath));
            }
        }

        /// <summary>
        /// Удаляет файл, на котором основан парсинг 
        /// Это всегда - файл конверта - обычно с расширением .dat или .tr1/tr2/txt/dav
        /// но также пакета (.pio, .pot, .pki, .dcd и других). т.е. не только с расширениме Dat.
        /// </summary>
        /// <param name="filePath">полное имя файла</param>
        private void DeleteFileForParse(string filePath)
        {
            try
            {
                // Снимаем запрет на операции с атрибутами файла
                File.SetAttributes(filePath, FileAttributes.Normal);

                // Deletion errors are only logged; the file then stays in place and may be parsed
                // again.
                File.Delete(filePath);
            }
            catch (Exception ex)
            {
                WinNccLogger.WriteError(ex, "FileWatcher");
            }
        }

        /// <summary>
        /// Парсер информации
        /// </summary>
        private struct ParserInfo
        {
            public readonly Type ParserType;

            public readonly string Tag;

            public ParserInfo(Type parserType, string tag)
            {
                this.ParserType = parserType;
                this.Tag = tag;
            }
        }
    }
}
