/*
 * Shows a license agreement loaded from an RTF file into boxLicense and wires the Print and Close
 * commands for it. FilePath is resolved once the control is loaded, relative to the directory of
 * the entry assembly. If no file exists at the resolved path, the document is left unchanged.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;

namespace Lantevan.WinNcc.UICommon.Presenters
{
    /// <summary>
    /// Interaction logic for LicenseAgreementPresenter.xaml
    /// </summary>
    public partial class LicenseAgreementPresenter
    {
        /// <summary>
        /// The default is an empty string, which combined with the entry assembly's directory gives
        /// the directory itself. File.Exists rejects a directory, so nothing is loaded.
        /// </summary>
        public static readonly DependencyProperty FilePathProperty = DependencyProperty.Register(
            "FilePath",
            typeof(string),
            typeof(LicenseAgreementPresenter),
            new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// Инициализирует новый экземпляр класса LicenseAgreementPresenter.
        /// </summary>
        public LicenseAgreementPresenter()
        {
            InitializeComponent();

            var printCommandBinding = new CommandBinding(ApplicationCommands.Print);
            printCommandBinding.CanExecute += (sender, args) =>
                {
                    // Print can always execute, whether or not a document was loaded.
                    args.CanExecute = true;
                };
            printCommandBinding.Executed += (sender, args) =>
                {
                    boxLicense.Print();
                };
            CommandBindings.Add(printCommandBinding);

            CommandBindings.Add(new CommandBinding(ApplicationCommands.Close,
                                                    (sender, args) =>
                                                        {
                                                            DialogResult = true;
                                                        }));

            this.Loaded += (sender, e) =>
                {
                    // The resolved path is written back into FilePath. If Loaded runs again,
                    // Path.Combine returns an already absolute second argument unchanged, so the
                    // path stays the same.
                    FilePath = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), FilePath);
                    if (File.Exists(FilePath))
                    {
                        // A new FlowDocument replaces any previous content, and a TextRange
                        // spanning it receives the parsed RTF; the stream is closed once loading
                        // ends.
                        boxLicense.Document = new FlowDocument();
                        TextRange range = new TextRange(boxLicense.Document.ContentStart, boxLicense.Document.ContentEnd);
                        using (var rtfFile = new FileStream(FilePath, FileMode.Open, FileAccess.Read))
                        {
                            range.Load(rtfFile, DataFormats.Rtf);
                        }
                    }
                };
        }

        /// <summary>
        /// Gets or sets FilePath.
        /// </summary>
        public string FilePath
        {
            get
            {
                return (string)GetValue(FilePathProperty);
            }

            set
            {
                SetValue(FilePathProperty, value);
            }
        }

        /// <summary>
        /// The OnSourceInitialized.
        /// </summary>
        /// <param name="e">The e<see cref="EventArgs"/>.</param>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.SetWindowStyle(false, true, true, true);
        }
    }
}
