namespace Lantevan.WinNcc.FileWatcher.Parsers
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Interfaces;
    using Lantevan.WinNcc.Contracts.Packages;
    using Lantevan.WinNcc.Core;
    using Lantevan.WinNcc.Envelopes;
    using Lantevan.WinNcc.LZH;

    using Unity;

    using Utils;

    using Resources = Properties.Resources;

    /// <summary>
    /// Базовый класс, позволяющий определить, есть ли в файле текущий тип конверта
    /// и если есть - оформить обработанный в соответствии с требованиями конверта.
    /// </summary>
    /// <typeparam name="T">конкретный тип конверта</typeparam> 
    /// <typeparam name="TView">представление конкретного разбираемого конверта</typeparam>
    public abstract partial class EnvelopeParserBase<T, TView> : FileParser
        where T : Envelope
        where TView : CommonEnvelopeView<T>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EnvelopeParserBase{T,TView}"/> class.
        /// </summary>
        /// <param name="dataService">data service</param>
        /// <param name="fileTransferService">file transfer service</param>
        protected EnvelopeParserBase(IDataService dataService, IFileTransferService fileTransferService)
            : this()
        {
            this.DataService = dataService;
            this.FileTransferService = fileTransferService;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EnvelopeParserBase{T,TView}"/> class.
        /// </summary>
        protected EnvelopeParserBase()
        {
            this.LoadContentErrorTemplate = Resources.FileIsNotAnEnvelope;
            // PackageType is abstract and is read from the base constructor, so an override must
            // not depend on fields that the derived constructor sets.
            this.EnvelopeCommandTypes = PackageTypeMappings.GetEnvelopeTypes(this.PackageType);
            this.EnvelopeKinds = PackageTypeMappings.GetEnvelopeKinds(this.PackageType);
        }

        /// <summary>
        /// Gets or sets разрешённые коды типов конвертов
        /// </summary>
        public EnvelopeCommandType[] EnvelopeCommandTypes { get; protected set; }

        /// <summary>
        /// Gets or sets разрешённые типы конвертов
        /// </summary>
        public EnvelopeKind[] EnvelopeKinds { get; protected set; }
        
        /// <summary>
        /// Gets DataService
        /// </summary>
        protected IDataService DataService { get; private set; }

        /// <summary>
        /// Gets FileTransferService
        /// </summary>
        protected IFileTransferService FileTransferService { get; private set; }

        /// <summary>
        /// Gets or sets LoadContentErrorTemplate
        /// </summary>
        protected string LoadContentErrorTemplate { get; set; }

        /// <summary>
        /// Gets IEnumerable{EnvelopeCommandType}.
        /// </summary>
        private IEnumerable<EnvelopeCommandType> AllAppropriateEnvelopeCommandTypes
        {
            get
            {
                return PackageTypeMappings.GetAllAppropriateEnvelopeCommandTypes();
            }
        }

        /// <summary>
        /// Gets the kind of the package
        /// </summary>
        protected abstract IncomingPackageKind PackageType { get; }

        /// <summary>
        /// анализирует конверт
        /// </summary>
        /// <param name="envelopeView">текущий конверт</param>
        /// <returns>Результат анализа конверта</returns>
        protected abstract EnvelopeAnalyzerResult AnalyzeEnvelope(TView envelopeView);
        
        /// <summary>
        /// Создает вью для конверта
        /// </summary>
        /// <param name="envelope">Текущий конверт</param>
        /// <returns>вью конверта</returns>
        protected abstract TView CreateView(T envelope);

        /// <summary>
        /// Парсит содержимое и запихивает результат в ParseFileResult
        /// </summary>
        /// <param name="content">тип контента в файле</param>
        /// <returns>результат парсинга файла ParseFileResult</returns>
        protected abstract ParseFileResult ParseFileContent(T content);

        /// <summary>
        /// Анализирует, соответствует ли конверт установленным требованиям
        /// </summary>
        /// <param name="content">содержимое конверта</param>
        /// <returns>EnvelopeAnalyzerResult</returns>
        protected EnvelopeAnalyzerResult Analyze(T content)
        {
            // Парсит необходимые части конверта
            var envelopeView = this.CreateView(content);
            // A null list of allowed kinds or command types means no restriction on that property.
            if (this.EnvelopeKinds != null && !this.EnvelopeKinds.Contains(envelopeView.Kind))
            {
                return this.Skipped(Resources.InvalidEnvelopeType, (byte)envelopeView.Kind);
            }

            // The envelope is skipped when no receiver has the sender role.
            if (!envelopeView.Receivers.Any(info => info.AppliedTask == AppliedTaskNumber.Ncc))
            {
                return this.Skipped(Resources.SenderRoleNumberDoesNotEqual, (byte)AppliedTaskNumber.Ncc);
            }

            // Single throws when more than one receiver has the sender role; the exception reaches
            // ParseFile, and the next parser is tried.
            var receiverInfo = envelopeView.Receivers.Single(info => info.AppliedTask == AppliedTaskNumber.Ncc);

            var selfNetworkAddress = this.DataService.GetNetworAddressOfNccInOwnNetwork();

            // The network address is formatted as 12 upper-case hex digits and compared,
            // case-sensitively, with the stored address.
            if (selfNetworkAddress != receiverInfo.NetworkAddress.ToString("X12"))
            {
                return this.Skipped(Resources.DifferentNetworkAddressesOfEnvelopeAndNcc, selfNetworkAddress, receiverInfo.NetworkAddress.ToString("X12"));
            }

            // Код типа конверта - не соответствует конвертам ни одного вида (входящие, исходящие) - это неправильный конверт
            if (!this.AllAppropriateEnvelopeCommandTypes.Contains(envelopeView.AppliedEnvelopeCommandType))
            {
                // An unknown command type counts as a broken envelope and is deleted, while a
                // known type that this parser does not accept is only skipped, leaving it for
                // other parsers.
                return this.Failed(Resources.InvalidAppliedEnvelopeType, (byte)envelopeView.AppliedEnvelopeCommandType);
            }

            // Если в классе определены допустимые коды типов конверта - проверяем полученный код на него - тоже
            if (this.EnvelopeCommandTypes != null && !this.EnvelopeCommandTypes.Contains(envelopeView.AppliedEnvelopeCommandType))
            {
                return this.Skipped(Resources.InvalidAppliedEnvelopeType, (byte)envelopeView.AppliedEnvelopeCommandType);
            }

            // Анализ конверта (контрольный, исходящий, входящий, (квитанции пока не анализируем - возможно тут будет простой парсер)
            return this.AnalyzeEnvelope(envelopeView);
        }

        /// <summary>
        /// Помечает парсинг как неуспешный и делает запись в лог
        /// </summary>
        /// <param name="message">сообщение лога</param>
        /// <param name="values">значения, которые вставляются в этот формат</param>
        /// <returns>результат анализа - неуспешный</returns>
        protected EnvelopeAnalyzerResult Failed(string message, params object[] values)
        {
            this.LogParseError(this.GetMessage(string.Format(message, values)));
            // Failed means delete: the file is removed and no other parser sees it.
            return new EnvelopeAnalyzerResult { Success = false, EnvelopeAnalyzerAction = EnvelopeAnalyzerAction.Delete };
        }

        /// <summary>
        /// Добавляет путь (в виде дерева каталогов) и имя файла для сохранения туда некого пакета - без сохранения собственно
        /// этого пакета.
        /// </summary>
        /// <returns>имя создаваемого временного файла</returns>
        protected string GetTempPackageName()
        {
            if (!Directory.Exists(this.PackagePath))
            {
                Directory.CreateDirectory(this.PackagePath);
            }

            // A fresh GUID name is used each time, so names never collide; the file itself is not
            // created here.
            return Path.Combine(this.PackagePath, string.Format("{0}.pak", Guid.NewGuid()));
        }

        /// <summary>
        /// Парсит и сразу же разбирает данные - если файл - конверт, и анализирует их содержимое
        /// </summary>
        /// <returns>результат обработки конверта</returns>
        protected sealed override ParseFileResult Parse()
        {
            // The file stays opened exclusively while it is loaded and parsed, so other processes
            // cannot change it in the meantime.
            using (var file = File.Open(this.FileToParse, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                T content;
                try
                {
                    // загружаем файл из бинарника
                    content = this.LoadContent(file, Path.GetFileName(this.FileToParse));
                }
                catch (Exception exc)
                {
                    WinNccLogger.WriteError(exc, "FileWatcher");
                    // A file that cannot be loaded is moved to the corrupted folder, and no other
                    // parser tries it.
                    return ParseFileResult.Failed(EnvelopeAnalyzerAction.SaveAsCorrupted);
                }

                // если не конверт - выходим
                if (content == null)
                {
                    // A null result means the file is not this parser's envelope type, so the next
                    // parser gets a turn.
                    return ParseFileResult.Failed(EnvelopeAnalyzerAction.DoNothing);
                }

                return this.ParseFileContent(content);
            }
        }

        /// <summary>
        /// Пропускает анализ содержимого конверта и делает запись в лог
        /// </summary>
        /// <param name="message">сообщение лога</param>
        /// <param name="values">значения, которые вставляются в этот формат</param>
        /// <returns>результат анализа - неуспешный, но его обрабатывать - не надо</returns>
        protected EnvelopeAnalyzerResult Skipped(string message, params object[] values)
        {
            this.LogParseInfo(this.GetMessage(string.Format(message, values)));
            // Skipped leaves the file untouched so other parsers can try it; if none handles it,
            // the file is ignored from then on.
            return new EnvelopeAnalyzerResult { Success = false, EnvelopeAnalyzerAction = EnvelopeAnalyzerAction.DoNothing };
        }

        /// <summary>
        /// Помечает парсинг как успешный и делает запись в лог
        /// </summary>
        /// <returns>Результат успешного анализа конверта</returns>
        protected EnvelopeAnalyzerResult Succeeded()
        {
            this.LogParseInfo(this.GetMessage("Обработан успешно"));
            return new EnvelopeAnalyzerResult { Success = true, EnvelopeAnalyzerAction = EnvelopeAnalyzerAction.Delete };
        }

        /// <summary>
        /// Variant of LogParse* methods, that automatically pastes the envelope kind to the log.
        /// </summary>
        /// <param name="message">message text</param>
        /// <returns>formatted message</returns>
        private string GetMessage(string message)
        {
            return $"{this.PackageType.ToString()}: {message}";
        }
    }
}
