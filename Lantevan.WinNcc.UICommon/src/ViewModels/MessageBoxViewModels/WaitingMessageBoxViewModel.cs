/*
 * Holds the texts and the completion flag of a waiting dialog. Each setter raises change
 * notification for its own property. The two comment setters also notify their matching flag, and
 * that flag is computed from the comment on every read. No setter changes another property's
 * value, so callers set IsWaitingCompleted and the comments themselves.
 */
namespace Lantevan.WinNcc.UICommon.ViewModels.MessageBoxViewModels
{
    /// <summary>
    /// Вью-модель для диалога ожидания
    /// </summary>
    public class WaitingMessageBoxViewModel : ViewModel
    {
        private string completedComment;
        private bool isWaitingCompleted;
        private string waitingComment;
        private string waitingReason;

        public WaitingMessageBoxViewModel()
        {
            ViewModelTemplate = "WaitingDialogTemplate";            
        }

        /// <summary>
        /// Комментарий для уведомления об успешном завершении ожидания
        /// </summary>
        public string CompletedComment
        {
            get { return completedComment; }
            set
            {
                completedComment = value;
                Notify("CompletedComment");
                Notify(() => IsCompletedCommentProperty);
            }
        }

        /// <summary>
        /// True when CompletedComment is null or empty; any text, for example "Done", makes it
        /// false.
        /// </summary>
        public bool IsCompletedCommentProperty
        {
            get { return string.IsNullOrEmpty(CompletedComment); }
        }

        /// <summary>
        /// Same rule for WaitingComment: null or empty gives true, and any text gives false.
        /// </summary>
        public bool IsWaitingCommentProperty
        {
            get { return string.IsNullOrEmpty(WaitingComment); }
        }

        /// <summary>
        /// Флаг успешного ожидания
        /// </summary>
        public bool IsWaitingCompleted
        {
            get { return isWaitingCompleted; }
            set
            {
                isWaitingCompleted = value;
                Notify("IsWaitingCompleted");
            }
        }

        /// <summary>
        /// Комментарий для уведомления о начале ожидания
        /// </summary>
        public string WaitingComment
        {
            get { return waitingComment; }
            set
            {
                waitingComment = value;
                Notify("WaitingComment");
                Notify(() => IsWaitingCommentProperty);
            }
        }

        /// <summary>
        /// Причина ожидания
        /// </summary>
        public string WaitingReason
        {
            get { return waitingReason; }
            set
            {
                waitingReason = value;
                Notify("WaitingReason");
            }
        }
    }
}
