/*
 * Lets an operator give one employee a new card number, typed in or read from a card reader, and
 * save it. The employee passed in is cloned, and the dialog works on that clone. A read runs off
 * the UI thread. doReading clears the field and disables the read button. readId then starts
 * getCardID on another pool thread and polls CardID once a second for up to 10 seconds, updating
 * Memo as it goes. Saving checks that the number is non-empty and not used by another card before
 * calling replaceNewCard. MakeChange is set only when the replacement succeeds.
 */
using System;
using ZalteTia.Common;
using ZalteTia.Module.Message;
using ZalteTia.DataInfo;
using ZalteTia.Views;
using System.Threading;
using GalaSoft.MvvmLight.Command;
using ZalteTia.DataInfo.Package.OuputPackage;

namespace ZalteTia.ViewModel
{
    /// <summary>
    /// 更换卡号的视图模型
    /// </summary>
   public class ChangeCardIDViewModel : ChildWindowViewModelBase<ChangeCardID>
    {
       private DataInfo.EmployeeManagement doEmployee = new DataInfo.EmployeeManagement();
        public ChangeCardIDViewModel(PrivilegeInfo info)
            : base("更换卡号")
       {
           // Edits and saves act on the result of Clone rather than on the info object passed in.
           CurrentEmployee = info.Clone<PrivilegeInfo>(); 
           Memo = "请输入或读取卡号"; 
       }

        public PrivilegeInfo CurrentEmployee { get; private set; }
        /// <summary>
        /// 获取旧的卡号
        /// </summary>
        public string OldCardID
        {
            get
            {
                if (CurrentEmployee != null)
                {
                    return CurrentEmployee.CardIDString;
                }
                return string.Empty; 
            }
        }
        /// <summary>
        /// 获取姓名
        /// </summary>
        public string Name
        {
            get
            {
                return CurrentEmployee.Name; 
            }
        }
        /// <summary>
        /// 卡号
        /// </summary>
        public uint CardIdNum { get; private set; }
        private DataInfo.EmployeeManagement doPri = new DataInfo.EmployeeManagement();
        /// <summary>
        /// Numeric view of the card over CardIdNum. A value of 0 shows as an empty string, so "0"
        /// and unreadable input both look like no card.
        /// </summary>
        public string CardIDString
        {
            get
            {
                if (CardIdNum > 0)
                {
                    return CardIdNum.ToString();
                }
                return string.Empty; 
            }
            set
            {
                // Convert.ToUInt32 returns 0 for null and throws for "", non-digits, negatives and
                // values above 4294967295. For example, "00123" is stored as 123 and read back as
                // "123", while "abc" or "-1" falls into the catch and reads back as "".
                try
                {
                    CardIdNum = Convert.ToUInt32(value);
                }
                catch
                {
                    CardIdNum = 0; 
                }
            }
        }


        /// <summary>
        /// 卡号字符串
        /// </summary>
        public string CardID
        {
            get
            {
                return CardIDString; 
            }
            set
            {
                // Goes through CardIDString, so the parse-to-zero rules apply. Only the CardID
                // change notification is raised here.
                CardIDString = value;
                RaisePropertyChanged("CardID"); 
            }
        }

        bool _notReadingCardID = true; 
        /// <summary>
        /// 获取或设置是否没有读卡的标识
        /// </summary>
        public bool NotReadingCardID
        {
            get
            {
                return _notReadingCardID; 
            }
            set
            {
                _notReadingCardID = value;
                RaisePropertyChanged("NotReadingCardID");
            }
        }

        RelayCommand _readingCardIDCmd = null; 
        /// <summary>
        /// 读卡对应的命令
        /// </summary>
        public RelayCommand ReadingCardIDCommand
        {
            get
            {
                if (_readingCardIDCmd == null)
                {
                    _readingCardIDCmd = new RelayCommand(doReading); 
                }
                return _readingCardIDCmd;
            }
        }

        private string _cardMemo; 
        /// <summary>
        /// 提示信息
        /// </summary>
        public string Memo
        {
            get
            {
                return _cardMemo; 
            }
            set
            {
                _cardMemo = value;
                RaisePropertyChanged("Memo");
            }
        }

        private void getCardID(object obj)
        {
            // Blocks this pool thread until the reader request returns. If the result cannot be
            // parsed, CardID stays empty and readId keeps polling until its time runs out.
            CardID = ComManagement.Instance.SendRequest<string>(new ReadCardID());
        }

        /// <summary>
        /// Runs on a pool thread. It polls once per second for up to 10 seconds while getCardID
        /// waits on the reader in a separate thread, so the timeout does not depend on the reader
        /// returning.
        /// </summary>
        private void readId(object obj)
        {
            Memo = "请在10秒内刷卡"; 
            ThreadPool.QueueUserWorkItem(getCardID);
            var start = DateTime.Now; 
            // Stops as soon as a parsable number has arrived or 10 whole seconds have passed since
            // start. At this short range, TimeSpan.Seconds equals the total elapsed seconds.
            while (String.IsNullOrWhiteSpace(CardID) && new TimeSpan(DateTime.Now.Ticks - start.Ticks).Seconds < 10)
            {
                Thread.Sleep(1000);
                // For example, after the first one-second sleep the elapsed time is 1 second, so
                // the prompt shows 9 seconds remaining.
                Memo = "读取中,剩余" + (10 - new TimeSpan(DateTime.Now.Ticks - start.Ticks).Seconds) + "秒";
            }
            if (String.IsNullOrWhiteSpace(CardID))
            {
                Memo = "读取失败"; 
            }
            // The read button is turned back on after both success and timeout; a late result from
            // getCardID can still fill CardID after this point.
            NotReadingCardID = true; 
        }

        private void doReading()
        {
            // Disables the read button until readId finishes.
            this.NotReadingCardID = false;
            // Clearing first makes sure a number left in the field from an earlier entry does not
            // end readId's polling loop at once.
            this.CardID = String.Empty; 
            ThreadPool.QueueUserWorkItem(readId);
        }

        RelayCommand _saveCommand; 
        /// <summary>
        /// 保存修改
        /// </summary>
        public RelayCommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    _saveCommand = new RelayCommand(doSaveCommand); 
                }
                return _saveCommand;
            }
        }

        /// <summary>
        /// Validates in a fixed order: empty number, then a number already in use, then the actual
        /// replacement. Each failure shows an error and leaves the window open.
        /// </summary>
        private void doSaveCommand()
        {
            //判断是否合法
            if (String.IsNullOrWhiteSpace(CardID))
            {
                UserMessageBox.Error("新的卡号不能为空", "错误"); 
                return; 
            }
            //判断卡号是否已经存在
            if (doPri.haveSameCardID(CardIdNum))
            {
                UserMessageBox.Error("该卡号已经被占用", "错误");
                return;  
            }
            //保存修改
            if (CurrentEmployee.replaceNewCard(CardIdNum))
            {
                //关闭窗口
                MakeChange = true; 
                // MakeChange is set just before closing, so a caller that reads MakeChange after
                // the dialog closes sees true only for a successful replacement.
                Close(); 
                return; 
            }
            // Reached only when replaceNewCard returned false. The window stays open so the user
            // can retry.
            UserMessageBox.Error("操作失败", "错误");
        }
    }
}
