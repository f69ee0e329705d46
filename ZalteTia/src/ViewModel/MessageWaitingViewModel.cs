/*
 * Backs a waiting dialog that follows progress through the default messenger. Each string message
 * replaces the shown text and lowers the remaining count by one. Any bool notification message
 * closes the dialog, and Close unregisters both handlers before the base close runs. Both count
 * strings are empty when the starting count is zero or less.
 */
using ZalteTia.Common;
using ZalteTia.Views;
using GalaSoft.MvvmLight.Messaging;

namespace ZalteTia.ViewModel
{
    public class MessageWaitingViewModel : ChildWindowViewModelBase<MessageWaiting>
    {
        int TotalCount;

        public MessageWaitingViewModel(int count)
            : base("提示信息")
        {
            Messenger.Default.Register<NotificationMessage<bool>>(this, finished);
            Messenger.Default.Register<string>(this, m =>
                {
                    Message = m;
                    // Goes through the setter so the count and its display string both raise
                    // change notifications; starting from 3, one string message leaves 2.
                    ReseveCount--;
                });

            TotalCount = count;
            // Set through the field, so no change notification is raised while the dialog is being
            // built.
            _reseverCount = count;
        }

        public string OperationCountString
        {
            get
            {
                if (TotalCount > 0)
                {
                    return string.Format("总计{0}条操作,", TotalCount);
                }
                return string.Empty;
            }
        }

        private int _reseverCount;
        public string ReseveCountString
        {
            get {
                if (TotalCount > 0)
                {
                    return string.Format("剩余{0}条操作", _reseverCount);
                }
                return string.Empty;
            }
        }
        public int ReseveCount {
            get
            {
                return _reseverCount;
            }
            set
            {
                _reseverCount = value;
                RaisePropertyChanged("ReseveCount");
                RaisePropertyChanged("ReseveCountString");
            }
         }

        private string _message = "操作中请稍等...";
        public string Message
        {
            get
            {
                return _message;
            }
            set
            {
                _message = value;
                RaisePropertyChanged("Message");
            }
        }

        private void finished(NotificationMessage<bool> m)
        {
            Close();
        }

        public override void Close()
        {
            // Unregistering first means messages sent after closing no longer reach this instance.
            Messenger.Default.Unregister(this);
           base. Close();
        }
    }
}
