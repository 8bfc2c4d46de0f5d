namespace Lantevan.WinNcc.UICommon.CustomControl
{
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;

    /// <summary>
    ///     Контрол для отображения текста, которы могут содержать жирный текст, выделенный тегами &lt;b&gt; и &lt;/b&gt;.
    /// </summary>
    public class BoldFormattedTextBlock : AutomationTextBlock
    {
        /// <summary>
        ///     Закрывающие тег для жирного текста.
        /// </summary>
        private const string PostfixBoldText = "</b>";

        /// <summary>
        ///     Открывающие тег для жирного текста.
        /// </summary>
        private const string PrefixBoldText = "<b>";

        /// <summary>
        ///     Определяет текст, который может содержать жирный текст, выделенный тегами. DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty FormattedTextProperty =
            DependencyProperty.RegisterAttached("FormattedText", typeof (string), typeof (BoldFormattedTextBlock),
                                                new UIPropertyMetadata(string.Empty,
                                                                       new PropertyChangedCallback(FormattedTextChanged)));

        /// <summary>
        ///     Получает или задает текст, который может содержать жирный текст, выделенный тегами.
        /// </summary>
        public string FormattedText
        {
            get => (string) GetValue(FormattedTextProperty);
            set => SetValue(FormattedTextProperty, value);
        }

        /// <summary>
        ///     Получает исходный текст с убранными тегами жирного текста
        /// </summary>
        public string RawText
        {
            get
            {
                var formattedText = (string) GetValue(FormattedTextProperty);
                // Removes every opening and closing tag, e.g. "a <b>b</b>" becomes "a b".
                return Regex.Replace(formattedText, @"</?b>", string.Empty);
            }
        }

        /// <summary>
        ///     Обработчик изменения видимого текста контрола.
        /// </summary>
        /// <param name="sender">Контрол</param>
        /// <param name="e">Аргументы события</param>
        private static void FormattedTextChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var textBlock = sender as TextBlock;
            var formattedText = e.NewValue as string;
            if (textBlock != null && formattedText != null)
            {
                textBlock.Inlines.Clear();
                // Splitting on single spaces means two spaces in a row add an empty word, and
                // every word gets a trailing space, so the shown text ends in a space.
                var words = formattedText.Split(' ');
                foreach (var word in words)
                {
                    // Bold applies only when the tags wrap a single word; "<b>a b</b>" is shown
                    // with its tags as plain text.
                    if (word.StartsWith(PrefixBoldText) && word.EndsWith(PostfixBoldText))
                    {
                        textBlock.Inlines.Add(new Bold
                                              (new Run(word.Replace(PrefixBoldText, string.Empty)
                                                           .Replace(PostfixBoldText, string.Empty) + " ")));
                    }
                    else
                    {
                        textBlock.Inlines.Add(new Run(word + " "));
                    }
                }
            }
        }
    }
}
