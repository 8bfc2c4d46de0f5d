/*
 * Hosts a single-line RichTextBox whose first paragraph holds prefix text, a gray non-editable
 * separator element, and postfix text, and keeps the Prefix and Postfix dependency properties in
 * step with that paragraph. The content is built once on Loaded, and the length and sync handlers
 * are attached then. Typing is capped by MaxLength, counted over prefix and postfix together.
 * Formatting and undo commands are swallowed, and paste inserts plain text without line breaks.
 * Edits in the document flow into the properties through OnTextChanged, property changes from
 * outside rewrite the runs through the change callbacks, and a deleted separator is recreated at
 * the caret.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Microsoft.Practices.EnterpriseLibrary.Common.Utility;

namespace Lantevan.WinNcc.UICommon.CustomControl
{
    public partial class TextBoxWithSeparator
    {
        /// <summary>
        /// No default is given, so MaxLength starts at 0. With 0, OnPreviewTextInput rejects typing
        /// into an empty box, so the value must be set before the box accepts input. A change also
        /// trims existing text and resizes the page.
        /// </summary>
        public static readonly DependencyProperty MaxLengthProperty = DependencyProperty.Register(
            "MaxLength", typeof(int), typeof(TextBoxWithSeparator), new UIPropertyMetadata((d, e) => OnMaxLengthChanged(d, e)));

        /// <summary>
        /// Defaults to empty and binds two-way by default, so the text OnTextChanged writes here
        /// reaches the bound source.
        /// </summary>
        public static readonly DependencyProperty PostfixProperty = DependencyProperty.Register(
            "Postfix", typeof(string), typeof(TextBoxWithSeparator), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => PostfixChangedCallback(d, e)));

        public static readonly DependencyProperty PrefixProperty = DependencyProperty.Register(
            "Prefix", typeof(string), typeof(TextBoxWithSeparator), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => PrefixChangedCallback(d, e)));

        /// <summary>
        /// Read only when a separator element is created, in InitializeContent and
        /// OnSeparatorElementUnloaded. There is no change callback, so a later change leaves the
        /// separator already shown as it is.
        /// </summary>
        public static readonly DependencyProperty SeparatorProperty = DependencyProperty.Register(
            "Separator", typeof(string), typeof(TextBoxWithSeparator), new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// Each command is bound in RegisterCommandHandlers to handlers that report it unavailable
        /// and swallow its execution, so the paragraph stays made of plain runs. Undo and Redo are
        /// blocked as well.
        /// </summary>
        private static readonly RoutedUICommand[] disabledCommands = new[]
        {
            EditingCommands.ToggleBold,
            EditingCommands.ToggleItalic,
            EditingCommands.ToggleUnderline,
            EditingCommands.ToggleSubscript,
            EditingCommands.ToggleSuperscript,
            EditingCommands.IncreaseFontSize,
            EditingCommands.DecreaseFontSize,
            EditingCommands.ToggleBullets,
            EditingCommands.ToggleNumbering,
            ApplicationCommands.Undo,
            ApplicationCommands.Redo
        };

        /// <summary>
        /// Set on the first Loaded event so that later Loaded events, such as when the control is
        /// re-added to the visual tree, do not insert a second prefix, separator and postfix.
        /// </summary>
        private bool isContentInitialized;

        public TextBoxWithSeparator()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because richTextBox is created by it.
            RegisterCommandHandlers();
        }

        public int MaxLength
        {
            get
            {
                return (int)GetValue(MaxLengthProperty);
            }

            set
            {
                SetValue(MaxLengthProperty, value);
            }
        }

        public string Postfix
        {
            get
            {
                return (string)GetValue(PostfixProperty);
            }

            set
            {
                SetValue(PostfixProperty, value);
            }
        }

        public string Prefix
        {
            get
            {
                return (string)GetValue(PrefixProperty);
            }

            set
            {
                SetValue(PrefixProperty, value);
            }
        }

        public string Separator
        {
            get
            {
                return (string)GetValue(SeparatorProperty);
            }

            set
            {
                SetValue(SeparatorProperty, value);
            }
        }

        /// <summary>
        /// Запрет на форматирование вставленного текста.
        /// </summary>
        /// <param name="target">Контейнер, в котором вызывается команда</param>
        /// <param name="args">Данные о вызванной команде</param>
        private static void OnCanExecuteFormattingCommand(object target, CanExecuteRoutedEventArgs args)
        {
            args.CanExecute = false;
            args.Handled = true;
        }

        private static void OnCanExecutePaste(object target, CanExecuteRoutedEventArgs args)
        {
            var textBox = (RichTextBox)target;
            // Paste is offered only when the box is enabled and editable and the clipboard holds
            // text, so non-text clipboard data cannot be pasted.
            args.CanExecute = textBox.IsEnabled && !textBox.IsReadOnly && Clipboard.ContainsText();
        }

        private static void OnFormattingCommand(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
        }

        private static void OnMaxLengthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as TextBoxWithSeparator;

            if (e.OldValue != e.NewValue)
            {
                // Example: the text length is 12 and MaxLength is set to 10. The caret moves to
                // ContentEnd and DeleteTextInRun(-2) deletes up to two characters backward within
                // the last run, which is the postfix.
                int limit = control.GetInnerText().Length;

                if (limit > control.MaxLength)
                {
                    control.richTextBox.CaretPosition = control.richTextBox.Document.ContentEnd;
                    control.richTextBox.CaretPosition.DeleteTextInRun(control.MaxLength - limit);
                }

                // Задается ширина документа. Каждый символ занимает 10 пикселей.
                control.richTextBox.Document.PageWidth = control.MaxLength * 10;
            }
        }

        private static void OnPaste(object sender, ExecutedRoutedEventArgs e)
        {
            var textBox = (RichTextBox)sender;
            if (Clipboard.ContainsText())
            {
                string clipboardText = Clipboard.GetText(TextDataFormat.UnicodeText);
                // Removes "\r\n" pairs, joining multi-line clipboard text into one line.
                clipboardText = clipboardText.Replace(Environment.NewLine, string.Empty);

                // Replaces the selection, or inserts at the caret when nothing is selected.
                // OnPreviewTextInput does not see pasted text, so the length limit is enforced
                // afterwards by OnTextChanged.
                textBox.Selection.Text = clipboardText;
            }

            e.Handled = true;
        }

        private static void PrefixChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs eventArgs)
        {
            TextBoxWithSeparator thisControl = dependencyObject as TextBoxWithSeparator;
            if (thisControl == null)
            {
                return;
            }

            if (!thisControl.richTextBox.Document.Blocks.Any())
            {
                return;
            }

            var firstParagraph = thisControl.richTextBox.Document.Blocks.First() as Paragraph;
            if (firstParagraph == null)
            {
                return;
            }

            // The runs are rewritten only when the document still shows the old value, which means
            // the change came from outside. When OnTextChanged sets Prefix from the document, the
            // document already differs from the old value. Example: Prefix is "12", the user types
            // "3", and the document now reads "123"; the callback then sees "123" != "12" and
            // returns without touching the runs.
            string prefix = thisControl.GetPrefixText();
            if (prefix != (string)eventArgs.OldValue)
            {
                return;
            }

            // The leading Run inlines before the separator form the prefix. ToList snapshots them,
            // so removing inlines in the loop below does not disturb the enumeration.
            var prefixRuns = firstParagraph.Inlines.TakeWhile(x => x is Run).ToList();

            if (prefixRuns.Count == 0)
            {
                // A new prefix run is inserted only when the separator exists. An empty paragraph
                // is left alone.
                if (firstParagraph.Inlines.Any(x => x is InlineUIContainer))
                {
                    firstParagraph.Inlines.InsertBefore(firstParagraph.Inlines.FirstInline, new Run((string)eventArgs.NewValue));
                }

                return;
            }

            // The first run takes the whole new text and any further prefix runs are removed,
            // collapsing the prefix into one run.
            for (int i = 0; i < prefixRuns.Count; i++)
            {
                if (i == 0)
                {
                    (prefixRuns[i] as Run).Text = (string)eventArgs.NewValue;
                }
                else
                {
                    firstParagraph.Inlines.Remove(prefixRuns[i]);
                }
            }
        }

        private static void PostfixChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs eventArgs)
        {
            TextBoxWithSeparator thisControl = dependencyObject as TextBoxWithSeparator;

            if (thisControl == null)
            {
                return;
            }

            if (!thisControl.richTextBox.Document.Blocks.Any())
            {
                return;
            }

            var firstParagraph = thisControl.richTextBox.Document.Blocks.First() as Paragraph;
            if (firstParagraph == null)
            {
                return;
            }

            string postfix = thisControl.GetPostfixText();
            // Same guard as in PrefixChangedCallback: only a change made from outside, while the
            // document still shows the old postfix, rewrites the runs.
            if (postfix != (string)eventArgs.OldValue)
            {
                return;
            }

            // Collects every inline from the one right after the separator to the end of the
            // paragraph. The result is empty when there is no separator or nothing follows it.
            var postfixRuns = firstParagraph.Inlines.SkipWhile(x => !(x.PreviousInline is InlineUIContainer)).ToList();

            if (postfixRuns.Count == 0)
            {
                if (firstParagraph.Inlines.Any(x => x is InlineUIContainer))
                {
                    // Inlines.Add with a string appends a new Run holding that text after the
                    // separator.
                    firstParagraph.Inlines.Add((string)eventArgs.NewValue);
                }

                return;
            }

            (postfixRuns.First() as Run).Text = (string)eventArgs.NewValue;
            // The first postfix inline receives the new text, and the remaining ones are removed
            // from the paragraph.
            postfixRuns.Skip(1).ForEach(x => firstParagraph.Inlines.Remove(x));
        }

        /// <summary>
        /// Concatenates the text of every Run in the first paragraph, prefix and postfix alike. The
        /// separator is an InlineUIContainer and is not counted. Example: prefix "12" and postfix
        /// "345" give a length of 5. Returns an empty string when the first block is not a
        /// Paragraph.
        /// </summary>
        private string GetInnerText()
        {
            var firstParagraph = this.richTextBox.Document.Blocks.FirstBlock as Paragraph;
            var builder = new StringBuilder();
            if (firstParagraph != null)
            {
                foreach (var inline in firstParagraph.Inlines.OfType<Run>())
                {
                    builder = builder.Append(inline.Text);
                }
            }

            return builder.ToString();
        }

        private string GetPostfixText()
        {
            var firstParagraph = this.richTextBox.Document.Blocks.FirstBlock as Paragraph;
            var postfixBuilder = new StringBuilder(string.Empty);
            if (firstParagraph != null)
            {
                // Starts at the first inline preceded by the separator and walks to the paragraph
                // end, appending only Run text.
                var inline = firstParagraph.Inlines.Where(item => item.PreviousInline is InlineUIContainer).FirstOrDefault();
                while (inline != null)
                {
                    var run = inline as Run;
                    if (run != null)
                    {
                        postfixBuilder.Append(run.Text);
                    }

                    inline = inline.NextInline;
                }
            }

            return postfixBuilder.ToString();
        }

        private string GetPrefixText()
        {
            var firstParagraph = this.richTextBox.Document.Blocks.FirstBlock as Paragraph;
            var prefixBuilder = new StringBuilder(string.Empty);
            if (firstParagraph != null)
            {
                // Walks from the first inline up to the first InlineUIContainer. Without a
                // separator, every run counts as prefix.
                var inline = firstParagraph.Inlines.FirstOrDefault();
                while (inline != null && !(inline is InlineUIContainer))
                {
                    var run = inline as Run;
                    if (run != null)
                    {
                        prefixBuilder.Append(run.Text);
                    }

                    inline = inline.NextInline;
                }
            }

            return prefixBuilder.ToString();
        }

        private void InitializeContent()
        {
            // The Run and InlineUIContainer constructors that take a TextPointer insert the
            // element at that position. Inserting at ContentStart, then at ContentEnd twice, gives
            // the order prefix, separator, postfix.
            var prefix = new Run(this.Prefix, this.richTextBox.Document.ContentStart);

            var separatorElement = new TextBlock() { Foreground = SystemColors.GrayTextBrush, Text = this.Separator };
            var pointer = this.richTextBox.Document.ContentEnd;
            var separator = new InlineUIContainer(separatorElement, pointer);
            // Lets the separator be recreated if it is deleted from the document.
            separator.Unloaded += OnSeparatorElementUnloaded;

            var postfix = new Run(this.Postfix, this.richTextBox.Document.ContentEnd);
        }

        private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            int length = GetInnerText().Length;
            // Blocks input only at exactly MaxLength. Text already longer, for example after a
            // paste, is trimmed by OnTextChanged instead.
            if (length == this.MaxLength)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Raised when the separator container leaves the document, for example when the user
        /// deletes it. The handler detaches from the old container. If the control is visible, it
        /// inserts a new separator at the next insertion position forward from the caret and
        /// subscribes again. When the control itself is hidden or unloading, IsVisible is false and
        /// nothing is recreated.
        /// </summary>
        private void OnSeparatorElementUnloaded(object sender, RoutedEventArgs e)
        {
            ((InlineUIContainer)sender).Unloaded -= OnSeparatorElementUnloaded;
            if (!IsVisible)
            {
                return;
            }

            var separatorElement = new TextBlock() { Foreground = SystemColors.GrayTextBrush, Text = this.Separator };
            var pointer = this.richTextBox.CaretPosition.GetInsertionPosition(LogicalDirection.Forward);
            var separator = new InlineUIContainer(separatorElement, pointer);
            separator.Unloaded += OnSeparatorElementUnloaded;
        }

        private void OnTextBoxWithSeparatorLoaded(object sender, RoutedEventArgs e)
        {
            if (this.isContentInitialized)
            {
                return;
            }

            this.isContentInitialized = true;
            InitializeContent();

            // Attached only after InitializeContent, so building the initial content is not
            // processed by the length and sync handlers.
            this.richTextBox.PreviewTextInput += OnPreviewTextInput;
            this.richTextBox.TextChanged += OnTextChanged;
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            int limit = GetInnerText().Length;
            if (limit > this.MaxLength)
            {
                // Trims the overflow backward from the caret within its run. Example: length 11
                // and MaxLength 10 give DeleteTextInRun(-1), which removes the character just
                // typed before the caret.
                richTextBox.CaretPosition.DeleteTextInRun(this.MaxLength - limit);
            }

            if (limit == 0)
            {
                // When all text is gone, the caret moves to ContentStart so the next typed text
                // lands before the separator, in the prefix.
                richTextBox.CaretPosition = richTextBox.Document.ContentStart;
            }

            // Writes the document's text into the properties. The change callbacks then find the
            // document equal to the new value, not the old one, so they leave the runs untouched.
            this.Prefix = this.GetPrefixText();
            this.Postfix = this.GetPostfixText();

            e.Handled = true;
        }

        private void RegisterCommandHandlers()
        {
            foreach (var command in disabledCommands)
            {
                // Bindings added on the instance are checked before the RichTextBox's built-in
                // class bindings, so these handlers take over the commands.
                richTextBox.CommandBindings.Add(new CommandBinding(command, OnFormattingCommand, OnCanExecuteFormattingCommand));
            }

            richTextBox.CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, OnPaste, OnCanExecutePaste));
        }
    }
}
