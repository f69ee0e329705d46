/*
 * Drives a modal progress dialog through the default MVVM Light Messenger. The constructor sets
 * the total count of operations. Any string broadcast on the messenger becomes the shown message
 * and lowers the remaining count by one. Any NotificationMessage<bool> closes the window, and
 * closing unregisters every handler this instance added.
 */
using ZalteTia.Common;
using System.Windows;
using ZalteTia.Views;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using System.Windows.Threading;
using ZalteTia.Module.Message;
using GalaSoft.MvvmLight.Threading;

namespace ZalteTia.ViewModel
{
    /// <summary>
    /// 等待窗体的视图模型
    /// </summary>
   public class WaitingViewModel : ChildWindowViewModelBase<Waiting>
   {
       /// <summary>
       /// Set once in the constructor. When it is 0, both count strings are empty and only Message
       /// is shown.
       /// </summary>
       int TotalCount = 0;
       /// <summary>
       /// 获取操作总数信息
       /// </summary>
       public string OperationCountString
       {
           get 
           {
               // For example, a count of 5 shows "总计5条操作,". After two string messages,
               // ReseveCountString shows "剩余3条操作".
               if (TotalCount > 0)
               {
                   return string.Format("总计{0}条操作,", TotalCount); 
               }
               return string.Empty; 
           }
       }

       int _reseverCount = 0; 

       /// <summary>
       /// 获取当前操作总数
       /// </summary>
       public string ReseveCountString
       {
           get
           {
               if (TotalCount > 0)
               {
                   return string.Format("剩余{0}条操作", _reseverCount);
               }
               return string.Empty; 
           }
       }

       /// <summary>
       /// 获取或设置剩余个数
       /// </summary>
       public int ReseveCount
       {
           get
           {
               return _reseverCount; 
           }
           set
           {
               // Also raises ReseveCountString so the displayed text follows the new number.
               _reseverCount = value; 
               RaisePropertyChanged("ReseveCount"); 
               RaisePropertyChanged("ReseveCountString"); 
           }
       }

       string _message = "操作中请稍等..."; 

       /// <summary>
       /// 获取或设置提示信息
       /// </summary>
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
        public WaitingViewModel(int count)
            : base("提示信息")
		{
 	             // The bool carried by the message is not read: any NotificationMessage<bool>
 	             // closes the window.
 	             Messenger.Default.Register<NotificationMessage<bool>>(this, finished);
                 // Each string received counts as one finished operation. The count is decremented
                 // by one per message, with no lower bound.
                 Messenger.Default.Register<string>(this, m =>
                 {
                     Message = m; 
                     ReseveCount--; 
                 }); 
                 TotalCount = count;
                 // The field is set directly, so no change notification is raised during
                 // construction.
                 _reseverCount = count; 
        }

       private void finished(NotificationMessage<bool> m)
       {

           Close(); 
       }

       public override void Close()
       {
           // Unregisters both constructor registrations before closing, so messages sent after
           // close no longer reach this instance.
           Messenger.Default.Unregister(this);
           base.Close();
       }
   }
}
