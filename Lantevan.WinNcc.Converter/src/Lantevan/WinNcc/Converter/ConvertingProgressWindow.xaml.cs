/*
 * This modal window shows a running conversion through its progress model and refuses to close
 * until the model reports IsCompleted. The close and save-log commands share one CanExecute check.
 * When the model signals a change to IsCompleted, WPF is made to re-query that check, so both
 * commands become available once conversion finishes. The log list scrolls to its newest entry as
 * entries are added. The finished log can be written to a file chosen in a save dialog.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using System.Windows.Controls;

namespace Lantevan.WinNcc.Converter
{
    /// <summary>
    /// Окно отображения хода наполнения базы данных Converter'а.
    /// </summary>
    public partial class ConvertingProgressWindow : Window
    {
        #region Fields (2)

        private readonly RoutedCommand closeCommand = new RoutedCommand();
        
        private readonly RoutedCommand saveLogCommand = new RoutedCommand();
  
        private ConvertingProgressModel progressModel;
        
        #endregion Fields 

        #region Constructors (2)

        /// <summary>
        /// Создает экземпляр <see cref="ConvertingProgressWindow"/>.
        /// </summary>
        public ConvertingProgressWindow()
        {
            InitializeComponent();
            // Both commands use CanClose, so saving the log is enabled only under the same
            // condition as closing: after the conversion has completed.
            this.CommandBindings.Add(new CommandBinding(closeCommand, ExecuteClose, CanClose));
            this.CommandBindings.Add(new CommandBinding(saveLogCommand, SaveToFileExecuteCommand, CanClose));
        }
        
        /// <summary>
        /// Создает экземпляр <see cref="ConvertingProgressWindow"/> из модели состояния прогресса.
        /// </summary>
        /// <param name="model">Модель состояния прогресса.</param>
        internal ConvertingProgressWindow(ConvertingProgressModel model) : this()
        {
            if (model == null)
                throw new ArgumentNullException("model");

            // The model is stored and its completion notification hooked up first, and only then
            // does it become the data context for the window's bindings.
            InitializeProgressModel(model);
            DataContext = progressModel;
        }

        #endregion Constructors 

        #region Properties (2)

        /// <summary>
        /// Команда закрытия окна.
        /// </summary>
        public RoutedCommand CloseCommand { get { return closeCommand; } }

        /// <summary>
        /// компанда сохранения лога в файл.
        /// </summary>
        public RoutedCommand SaveLogCommand { get { return saveLogCommand; } }

        #endregion Properties 
        #region Methods (6)

        // Protected Methods (1) 

        /// <summary>
        /// Обработка события закрытия окна.
        /// </summary>
        /// <param name="e">Параметры события.</param>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling the close while the model is not completed keeps the window open, whether
            // the close came from the title bar or from the close command. The message box
            // explains why.
            e.Cancel = !progressModel.IsCompleted;
            if (e.Cancel)
                MessageBox.Show(Properties.Resources.NccDatabaseConvertationInProgress, Properties.Resources.dosNccDbConversion, 
                    MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        // Private Methods (5) 

        private void CanClose(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = progressModel.IsCompleted;
        }

        private SaveFileDialog CreateSaveFileDialog()
        {
            // The suggested name carries the current time as twelve digits in yyyyMMddHHmm order
            // after "UpgradeLog_". The dialog starts in the user's documents folder and asks
            // before overwriting.
            var saveFileDialog = new SaveFileDialog
                                     {
                                         DefaultExt = "log", 
                                         CheckPathExists = true,
                                         InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                                         AddExtension = true, 
                                         Filter = Properties.Resources.TextFiles + " (*.txt)|*.txt|" + Properties.Resources.AllFiles + " (*.*)|*.*",
                                         OverwritePrompt = true,
                                         FileName = string.Format("UpgradeLog_{0:yyyyMMddHHmm}", DateTime.Now)
                                     };
            return saveFileDialog;
        }

        private void ExecuteClose(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }

        private void InitializeProgressModel(ConvertingProgressModel model)
        {
            progressModel = model;
            progressModel.PropertyChanged += (sender, e) =>
                                                 {
                                                     if (e.PropertyName == "IsCompleted")
                                                     {
                                                         // WPF caches CanExecute results until it re-queries
                                                         // them. This call makes the close and save-log
                                                         // commands re-evaluate CanClose as soon as
                                                         // completion is reported.
                                                         CommandManager.InvalidateRequerySuggested();
                                                     }
                                                 };
        }

        private void OnListBoxScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Only growth of the content height triggers the jump to the end. Scrolling by the
            // user leaves the extent unchanged, so it is not overridden.
            if (e.ExtentHeightChange > 0)
            {
                ((ScrollViewer)e.OriginalSource).ScrollToEnd();
            }
        }
        private void SaveToFileExecuteCommand(object sender, ExecutedRoutedEventArgs e)
        {
            var saveFileDialog = CreateSaveFileDialog();
            bool? result = saveFileDialog.ShowDialog();
            // The log is written only when the dialog returns true; cancelling the dialog leaves
            // nothing written.
            if (result.GetValueOrDefault() && result.HasValue)
                progressModel.SaveLogToFile(saveFileDialog.FileName);
        }

        #endregion Methods 
    }
}
