using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

using Lantevan.WinNcc.Core;

namespace Lantevan.WinNcc.UICommon.Commands.HelpCommands
{
    /// <summary>
    /// Команда просмотра справки.
    /// </summary>
    public class ShowHelpCommandBase : CommandBase
    {
        private readonly HelpNavigator helpCommand;

        /// <summary>
        /// Looked up inside a subfolder named after the UI language.
        /// </summary>
        private static readonly string HelpFileName = "WinNcc.chm";

        /// <summary>
        /// Инициализирует экземпляр <see cref="ShowHelpCommandBase"/>.
        /// </summary>
        protected ShowHelpCommandBase(HelpNavigator helpNavigator)
        {
            helpCommand = helpNavigator;
        }

        #region HtmlHelp function

        /// <summary>
        /// Вызывает функцию HtmlHelp из hhctrl.ocx.
        /// </summary>
        /// <param name="ownerDescriptor">Обработчик окна верхнего уровня.</param>
        /// <param name="filePath">Путь к файлу справки. </param>
        /// <param name="commandIdentifier">Идентификатор HTML-справки.</param>
        /// <param name="stringIdentifier">Строка для соответствующего идентификатора команды.</param>
        /// <returns>Обработчик окна для открытой HTML-справки, если метод завершается успешно, иначе - NULL.</returns>
        [DllImport("hhctrl.ocx", EntryPoint = "HtmlHelpW", CharSet = CharSet.Unicode)]
        protected static extern int HtmlHelp(
            int ownerDescriptor,
            string filePath,
            uint commandIdentifier,
            string stringIdentifier);

        #endregion HtmlHelp function

        /// <summary>
        /// Static, so help can be opened without a command instance. The navigator value is passed
        /// as the HtmlHelp command. The topic may be null, and an owner of 0 passes no parent
        /// window.
        /// </summary>
        public static void ShowHelp(HelpNavigator helpCommand, string topicIdentifier = null, int ownerDescriptor = 0)
        {
            // The path is resolved first. A missing folder or file throws, so HtmlHelp is not
            // called at all.
            string helpFilePath = GetHelpFilePath();
            HtmlHelp(ownerDescriptor, helpFilePath, (uint)helpCommand, topicIdentifier);
        }

        protected override void ExecuteCommand(object parameter)
        {
            ShowHelp();
        }

        /// <summary>
        /// Просматривает раздел справки.
        /// </summary>
        /// <param name="topicIdentifier">Идентификатор раздела.</param>
        /// <param name="ownerDescriptor">Дескриптор окна-родителя.</param>
        protected void ShowHelp(string topicIdentifier = null, int ownerDescriptor = 0)
        {
            // Uses the navigator fixed by the derived command, for example TableOfContents or
            // Index.
            ShowHelp(helpCommand, topicIdentifier, ownerDescriptor);
        }

        /// <summary>
        /// Возвращает путь к файлу справки.
        /// </summary>
        private static string GetHelpFilePath()
        {
            // Base directory plus the two-letter UI language. For example, the ru-RU culture gives
            // <base>\ru\WinNcc.chm.
            var helpFolder = new DirectoryInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName));
            if (!helpFolder.Exists)
            {
                throw new DirectoryNotFoundException(helpFolder.FullName);
            }

            var helpFile = new FileInfo(Path.Combine(helpFolder.FullName, HelpFileName));
            if (!helpFile.Exists)
            {
                throw new FileNotFoundException(helpFile.FullName);
            }
            
            return helpFile.FullName;
        }
    }
}
