/*
 * A text box filters typing and pasting through the regular expression in Pattern. Typed text is
 * blocked when it does not match, and pasted clipboard text, with newlines removed, is inserted
 * only when every character matches by itself.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Lantevan.WinNcc.UICommon.CustomControl
{
	/// <summary>
	/// Text box that accepts only input matching the pattern.
	/// </summary>
    public class PatternTextBox : TextBox
	{
        public static readonly DependencyProperty PatternProperty =
				DependencyProperty.Register("Pattern", typeof(string), typeof(PatternTextBox), new UIPropertyMetadata(".+"));


        public string Pattern
        {
            get { return (string) GetValue(PatternProperty); }
            set { SetValue(PatternProperty, value); }
        }

        public PatternTextBox()
        {

        }
        
        static PatternTextBox()
        {
            CommandManager.RegisterClassCommandBinding(
                    typeof(PatternTextBox), new CommandBinding(
                    ApplicationCommands.Paste, PasteCommand_Executed));
        }
        
        /// <summary>
        /// Regex.IsMatch is unanchored, so input passes if any part of it matches; the default ".+"
        /// accepts any non-empty text, and an empty Pattern accepts everything.
        /// </summary>
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            e.Handled = false;
            if (!string.IsNullOrEmpty(Pattern))
            {
                e.Handled = !Regex.IsMatch(e.Text, Pattern);
            }
        }
        
        private static void PasteCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var pasteTextBox = sender as PatternTextBox;
            if (Clipboard.ContainsText())
            {
                var clipboardText = Clipboard.GetText(TextDataFormat.UnicodeText); 
                clipboardText = clipboardText.Replace(Environment.NewLine, string.Empty);
                // Each character is tested on its own; with pattern "[0-9]", pasting "12a" is
                // refused entirely, and the event is marked handled so the default paste does not
                // run.
                if (!string.IsNullOrEmpty(pasteTextBox.Pattern) && clipboardText.Any(c => !Regex.IsMatch(c.ToString(), pasteTextBox.Pattern)))
                {
                    e.Handled = true;
                    return;
                }
                int caretPosition = pasteTextBox.SelectionStart;
                // A paste replaces the selection at the caret; the caret is then placed after the
                // pasted text.
                pasteTextBox.SelectedText = clipboardText;
                pasteTextBox.CaretIndex = caretPosition + clipboardText.Length;
            }
            e.Handled = true;
        }
    }
}
