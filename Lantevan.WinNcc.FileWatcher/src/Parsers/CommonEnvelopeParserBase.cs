namespace Lantevan.WinNcc.FileWatcher.Parsers
{
    using Lantevan.WinNcc.Contracts.Interfaces;
    using Lantevan.WinNcc.Envelopes;

    using Unity;

    using Utils;

    using Resources = Properties.Resources;

    /// <summary>
    /// Базовый класс для распаковки "общих" типов конвертов (входящий, исходящий, контрольный и т.д. )
    /// и сохранения в соответствии с этим результат в пакет.
    /// </summary>
    /// <typeparam name="T">Конкретная реализация текущего конверта</typeparam>
    /// <typeparam name="TView">представление конкретного разбираемого конверта</typeparam>
    public abstract class CommonEnvelopeParserBase<T, TView> : EnvelopeParserBase<T, TView>
        where T : Envelope
        where TView : CommonEnvelopeView<T>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CommonEnvelopeParserBase{T,TView}"/> class.
        /// </summary>
        /// <param name="dataService">data service</param>
        /// <param name="fileTransferService">file transfer service</param>
        [InjectionConstructor]
        public CommonEnvelopeParserBase(IDataService dataService, IFileTransferService fileTransferService)
            : base(dataService, fileTransferService)
        {
            // The load error message is set after the base constructor has set its own, so the
            // common message replaces the generic one.
            this.Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CommonEnvelopeParserBase{T,TView}"/> class.
        /// </summary>
        protected CommonEnvelopeParserBase()
        {
            this.Initialize();
        }

        /// <summary>
        /// Gets a value indicating whether класс-наследник может порождать пакеты
        /// </summary>
        protected bool CanCreatePackages
        {
            get
            {
                // Packages can be created only while a package directory is set, and that setting
                // comes from each ParseFile call.
                return this.PackagePath != null;
            }
        }

        /// <summary>
        /// Парсит содержимое и запихивает результат в ParseFileResult (например для входящего конверта - сохраняет пакет)
        /// </summary>
        /// <param name="content"> тип контента в файле</param>
        /// <returns> результат парсинга файла ParseFileResult</returns>
        protected sealed override ParseFileResult ParseFileContent(T content)
        {
            // CreateView runs twice for each file: once here and again inside Analyze.
            var envelopeView = this.CreateView(content);

            // Анализируем конверт
            var analyzeResult = this.Analyze(content);

            // Если конверт прошел процедуру анализа
            if (analyzeResult.Success)
            {
                // Preparation runs only after a successful analysis, and any exception from it
                // reaches ParseFile, which then tries the next parser.
                var preparationResults = this.PrepareToSend(envelopeView);

                // Обрабатываем и создаем - либо сам пакет (входного конверта)
                // либо пакет с квитанцией - для исходящих конвертов и конвертов гарантированной доставки
                return new ParseFileResult
                {
                    CreatedFilePath = preparationResults.CreatedFilePath,
                    PackageFilePath = preparationResults.PackageFilePath,
                    Success = analyzeResult.Success,
                    EnvelopeAnalyzerAction = analyzeResult.EnvelopeAnalyzerAction
                };
            }

            // On failure the analyzer's action is passed on, and that decides whether the file is
            // deleted, skipped or moved aside.
            return ParseFileResult.Failed(analyzeResult.EnvelopeAnalyzerAction);
        }

        /// <summary>
        /// готовит документы к отправке, в зависимости от настроек - может создаваться пакет (входного конверта) или пакет с квитанцией 
        /// для исходящих конвертов и конвертов гарантированной доставки
        /// </summary>
        /// <param name="envelopeView">представление конкретного разбираемого конверта</param>
        /// <returns>Результат подготовки пакета для отправки</returns>
        protected abstract PackageToSendResult PrepareToSend(TView envelopeView);

        /// <summary>
        /// Инициализатор значений по умолчанию
        /// </summary>
        private void Initialize()
        {
            // Сообщение по умолчанию, если не удается загрузить файл как конверт
            this.LoadContentErrorTemplate = Resources.FileIsNotAControleEnvelope;
        }
    }
}
