/*
 * Backs the dialog that adds or edits one employee's access record, binding its properties to the
 * PrivilegeInfo returned by cloning the record passed in. The constructor registers per-field
 * validators. doSaveCommand stops on a validation error, applies duplicate and expiry checks, then
 * calls Add or Edit on the record. Card IDs are read from the device on pool threads (doReading,
 * then readId, then getCardID), with progress shown through Memo, while fingerprints go through a
 * RecordFingerViewModel dialog. When nothing was saved, Close deletes fingerprints enrolled during
 * the dialog from the device.
 */
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight.Command;
using ZalteTia.DataInfo;
using ZalteTia.Module.Message;
using GalaSoft.MvvmLight;
using ZalteTia.DataInfo.Package.OuputPackage;
using System.Threading;
using ZalteTia.Common;
using ZalteTia.Views;

namespace ZalteTia.ViewModel
{
    public class EmployeeEditViewModel : ChildWindowViewModelBase<EmployeeEdit>
    {
        /// <summary>
        /// Taken from the passed-in record. It makes an existing employee editable and makes
        /// doSaveCommand ask for confirmation and skip the card-number duplicate check.
        /// </summary>
        public bool superPrivilege;

        /// <summary>
        /// addNew decides between Add and Edit on save and picks the window title. The time-group
        /// list is filled from the cache before SelectedTimeGroup is set.
        /// </summary>
        public EmployeeEditViewModel(PrivilegeInfo info, bool addNew)
            : base()
        {
            CurrentEmployee = info.Clone<PrivilegeInfo>();
            this.AddNew = addNew;
            this.superPrivilege = info.SuperPrivilege;
            this.TimeList = new List<TimeGroup>();
            foreach (var group in CacheManagement.Instance.TimeGroupList.Values)
            {
                TimeList.Add(group);
            }
            SelectedTimeGroup=CurrentEmployee.TimeGroup;
            // Each entry pairs a bound property name with the method that validates it.
            checkList.Add("psw", checkPassword);
            checkList.Add("psw2", checkPassword2);
            checkList.Add("Name", CurrentEmployee.CheckName);
            // The card number is validated only on the IC kind, because only that device type reads
            // cards.
            if (ServerType.deviceType == DeviceType.IC)
            {
                checkList.Add("CardID", CurrentEmployee.checkCardNum);
            }
            // Both password fields start from the stored password, so the confirmation matches
            // until the user changes either. doSaveCommand copies password1 back into the record.
            password1 = info.password;
            password2 = info.password;
            OldPassword = password1;
            if (ServerType.deviceType == DeviceType.FINGER)
            {
                Memo = "请录入指纹";
            }
            else
            {
                Memo = "请输入或读取卡号";
            }
            // Combination privilege starts as the opposite of the single-card flag. The two
            // setters below keep both from being true at once.
            _comboPrivilege = !CurrentEmployee.SingleCard;
        }

        protected DataInfo.EmployeeManagement doEmployee = new DataInfo.EmployeeManagement();

        /// <summary>
        /// Visibility flags for the card-reader and fingerprint controls, chosen from
        /// ServerType.deviceType.
        /// </summary>
        public virtual bool showReaderCard
        {
            get
            {
                return (ServerType.deviceType == DeviceType.IC);
            }
        }

        public virtual bool showReaderFinger
        {
            get
            {
                return (ServerType.deviceType == DeviceType.FINGER);
            }
        }

        public bool AddNew { get; private set; }

        public FingerPrivilegeInfo fingerInfo
        {
            get
            {
                return CurrentEmployee as FingerPrivilegeInfo;
            }
        }

        /// <summary>
        /// 增加人员权限
        /// </summary>
        public bool EmployeeCanEdit
        {
            // True for a new employee or a super-privilege record. Only then does doSaveCommand
            // run the confirmation, duplicate-ID, duplicate-card and expiry checks.
            get
            {
                if (AddNew || superPrivilege)
                    return true;
                else
                    return false;
            }
        }

        //用来存储当前密码
        public string OldPassword { get; set; }
        public PrivilegeInfo CurrentEmployee { get; private set; }

        public override string Title
        {
            get
            {
                if (AddNew)
                    return "增加人员";
                else
                    return "人员编辑";
            }
        }

        public virtual bool ShowSingle
        {
            get
            {
                // True when the employee belongs to no privilege groups.
                return CurrentEmployee.PriGroup.Count == 0;
            }
        }

        public DateTime ExpirationDate
        {
            get
            {
                return CurrentEmployee.expireTime;
            }
            set
            {
                CurrentEmployee.expireTime = value;
                RaisePropertyChanged("ExpirationDate");
            }
        }

        public string Name
        {
            get
            {
                return CurrentEmployee.Name;
            }
            set
            {
                CurrentEmployee.Name = value.Trim();
                RaisePropertyChanged("Name");
            }
        }

        public uint EmployeeID
        {
            get
            {
                return CurrentEmployee.EmployeeID;
            }
            set
            {
                CurrentEmployee.EmployeeID = value;
                RaisePropertyChanged("EmployeeID");
            }
        }

        public string CardID
        {
            get
            {
                return CurrentEmployee.CardIDString;
            }
            set
            {
                CurrentEmployee.CardIDString = value;
                RaisePropertyChanged("CardID");
            }
        }

        public TimeGroup SelectedTimeGroup
        {
            get
            {
                return CurrentEmployee.TimeGroup;
            }
            set
            {
                // A null selection stores 0xff in timeGroup. Otherwise the chosen group's sid is
                // stored.
                if (value != null)
                    CurrentEmployee.timeGroup = value.sid;
                else
                    CurrentEmployee.timeGroup = 0xff;
                RaisePropertyChanged("SelectedTimeGroup");
            }
        }

        public List<TimeGroup> TimeList { get; private set; }

        public bool SinglePrivilege
        {
            get
            {
                return CurrentEmployee.SingleCard;
            }
            set
            {
                CurrentEmployee.SingleCard = value;
                RaisePropertyChanged("SinglePrivilege");
                // Turning single privilege on clears ComboPrivilege, and ComboPrivilege does the
                // reverse. The recursion stops because each setter touches the other only when its
                // own value is true. Turning either off leaves the other alone, so both may be
                // false.
                if (value == true)
                    ComboPrivilege = false;
            }
        }

        bool _comboPrivilege;
        public bool ComboPrivilege
        {
            get
            {
                return _comboPrivilege;
            }
            set
            {
                _comboPrivilege = value;
                RaisePropertyChanged("ComboPrivilege");
                if (_comboPrivilege == true)
                    SinglePrivilege = false;
            }
        }

        public string PriGroupInfo
        {
            get
            {
                // Lists at most the first five SidShow values, separated by spaces. With more than
                // five, the trailing space is trimmed and "..." is appended. For example, seven
                // groups A to G give "A B C D E...", while three give "A B C " with a trailing
                // space.
                string temp = string.Empty;
                for (int i = 0; i < CurrentEmployee.PriGroup.Count && i < 5; i++)
                {
                    temp += CurrentEmployee.PriGroup[i].SidShow + " ";
                }
                if (CurrentEmployee.PriGroup.Count > 5)
                {
                    temp = temp.Trim() + "...";
                }
                return temp;
            }
        }

        private bool _notReadingCardID = true;
        /// <summary>
        /// Stays false for the whole duration of a card read. doReading clears it and readId sets
        /// it back at the end.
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

        RelayCommand _readingCardIDCmd;
        public virtual RelayCommand ReadingCardIDCommand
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


        protected RelayCommand _readingFingerCmd;
        public virtual RelayCommand ReadingFingerCmd
        {
            get
            {
                if (_readingFingerCmd == null)
                {
                    _readingFingerCmd = new RelayCommand(doReadingFinger);
                }
                return _readingFingerCmd;
            }
        }

        private string _cardMemo;
        /// <summary>
        /// 备忘录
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

        void getCardID(object obj)
        {
            // Blocks on its own pool thread inside SendRequest. Once the result is non-blank, it
            // ends the polling loop in readId.
            this.CardID = ComManagement.Instance.SendRequest<string>(new ReadCardID());
        }

        /// <summary>
        /// Runs on a pool thread. It polls every second for up to 10 seconds while getCardID waits
        /// for the reader on another thread.
        /// </summary>
        private void readId(object obj)
        {
            Memo = "请在10秒内刷卡";
            System.Threading.ThreadPool.QueueUserWorkItem(getCardID);
            DateTime start = DateTime.Now;
            // Elapsed time uses TimeSpan.Seconds, the seconds component, which equals total
            // seconds only within the first minute. The 10-second limit keeps it inside that
            // range. The loop exits early once getCardID stores a non-blank ID.
            while (this.CardID.IsNullOrWhiteSpace() && new TimeSpan(DateTime.Now.Ticks - start.Ticks).Seconds < 10)
            {
                System.Threading.Thread.Sleep(1000);
                // After the first one-second sleep the elapsed time is 1, so the message shows 9
                // seconds remaining. It counts down to 0 over about ten iterations.
                Memo = "读取中,剩余" + (10 - new TimeSpan(DateTime.Now.Ticks - start.Ticks).Seconds) + "秒";
            }

            // "读取失败" is shown only when no card ID arrived, as in ChangeCardIDViewModel.
            if (this.CardID.IsNullOrWhiteSpace())
            {
                Memo = "读取失败";
            }
            // Re-enabled whether the read succeeded or timed out. getCardID is not stopped on
            // timeout, so its reply can still arrive later and set CardID.
            NotReadingCardID = true;
        }

        protected virtual void doReadingFinger()
        {
            // Only finger-type records are enrolled. The dialog's view model is kept so Close can
            // find the fingerprint IDs it recorded.
            if (fingerInfo != null)
                recordFinger = doShowDialog<RecordFingerViewModel>(new object[] { fingerInfo });
        }

        RecordFingerViewModel recordFinger;

        private void doReading()
        {
            NotReadingCardID = false;
            // CardID is cleared first so readId's loop waits for a fresh value instead of ending
            // at once on the old one.
            this.CardID = string.Empty;
            ThreadPool.QueueUserWorkItem(readId);
        }

        RelayCommand _saveCommand;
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
        protected virtual void doSaveCommand()
        {
            // A validation error stops the save before anything is copied into the record.
            if (hasError)
            {
                UserMessageBox.Error(Error, "错误");
                return;
            }

            CurrentEmployee.password = password1;

            if (EmployeeCanEdit == true)
            {
                // A super-privilege record needs explicit confirmation before saving continues.
                // Cancelling leaves the record unsaved and the window open.
                if (superPrivilege)
                {
                    if (!UserMessageBox.Confirm("特权卡即将转化为普通权限卡，是否继续？", "系统信息"))
                        return;
                }

                // Checks run in this order: employee ID, then card ID (skipped for super-privilege
                // records), then expiry. The first failure shows an error and returns without
                // saving.
                bool hasSameID = doEmployee.haveSameEmployee(EmployeeID);
                if (hasSameID)
                {
                    UserMessageBox.Error("该工号已经被占用", "错误");
                    return;
                }

                if (superPrivilege == false && doEmployee.haveSameCardID(CurrentEmployee.CardId))
                {
                    UserMessageBox.Error("该卡号已经被占用", "错误");
                    return;
                }

                // An expiry already in the past, compared with local time, blocks the save.
                if (ExpirationDate < DateTime.Now)
                {
                    UserMessageBox.Error("有效期无效", "错误");
                    return;
                }
            }

            // Both paths set MakeChange, which Close reads to decide whether enrolled fingerprints
            // must be removed.
            if (AddNew == true)
            {
                MakeChange = CurrentEmployee.Add();
            }
            else
            {
                MakeChange = CurrentEmployee.Edit();
            }

            // Success closes the window. Failure keeps it open so the user can retry.
            if (MakeChange)
            {
                this.Close();
            }
            else
            {
                UserMessageBox.Info("操作失败", "系统信息");
            }
        }

        public override void Close()
        {
            // Without a successful save, every fingerprint ID above zero recorded by the finger
            // dialog is deleted from the device before the base close runs. If no finger dialog
            // was opened, nothing is sent.
            if (fingerInfo != null && recordFinger != null && !MakeChange)
            {
                foreach (var id in recordFinger.ids)
                {
                    if (id > 0)
                        ComManagement.Instance.SendRequest<CmdAck>(new DeleteFingerID(id));
                }
            }
            base.Close();
        }
    }
}
