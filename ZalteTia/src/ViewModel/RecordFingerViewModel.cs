/*
 * Drives fingerprint capture for one employee over a device link. A command checks that an
 * employee and a finger slot are chosen and asks before overwriting an assigned slot, then hands
 * off to pool threads: readId shows a 60-second countdown while getFingerID reads an ID from the
 * device, rejects IDs held by the device or by another user, and binds a free ID to the employee's
 * card and the chosen slot. These threads share readingFinger, fingerId and showResult. Deleting
 * clears a slot on the device and locally, and Close is refused while a capture runs.
 */
using ZalteTia.Common;
using GalaSoft.MvvmLight.Command;
using SysaniaCommon;
using ZalteTia.DataInfo;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows.Data;
using ZalteTia.Views;
using ZalteTia.DataInfo.Package.OuputPackage;
using ZalteTia.Module.Message;

namespace ZalteTia.ViewModel
{
    public  class RecordFingerViewModel :  ChildWindowViewModelBase<RecordFinger>
    {
        /// <summary>
        /// Copies the employee's finger slots into an observable list for binding, then preselects
        /// the first free slot; with no free slot CurrentFinger stays null.
        /// </summary>
        public RecordFingerViewModel(FingerPrivilegeInfo info)
            : base("采集指纹")
        {
            CurrentEmployee = info;
            fingerList = new ObservableCollection<Finger>();
            foreach (var item in info.fingerIDs)
            {
                fingerList.Add(item);
            }
            setCurrentFinger();
        }

        private RelayCommand _remoteRecordCommand;
        public RelayCommand RemoteRecordCommand
        {
            get
            {
                // Created on first read and reused afterwards.
                if (_remoteRecordCommand == null)
                {
                    _remoteRecordCommand = new RelayCommand(doRemoteRecord);
                }
                return _remoteRecordCommand;
            }
        }

        private string _remoteInfo;
        public string RemoteInfoString
        {
            get
            {
                return _remoteInfo;
            }
            set
            {
                _remoteInfo = value;
                RaisePropertyChanged("RemoteInfoString");
            }
        }

        /// <summary>
        /// Validation and the overwrite prompt happen before anything is queued; the wait itself
        /// runs in readId on a pool thread, so this command returns at once.
        /// </summary>
        private void doRemoteRecord()
        {
            if (CurrentEmployee == null)
            {
                UserMessageBox.Info("请先选择人员", "系统信息");
                return;
            }

            if (CurrentFinger == null)
            {
                UserMessageBox.Info("请先选择手指", "系统信息");
                return;
            }

            // A slot with bAssign set is confirmed before capture; declining leaves the slot and
            // the display unchanged.
            if (CurrentFinger.bAssign)
            {
                if (!UserMessageBox.Confirm("是否覆盖该指纹", "系统信息"))
                    return;
            }
            RemoteInfoString = "开始采集...";          
            // NotReadingCardID is not cleared here; readId clears it once it starts on the pool
            // thread.
            System.Threading.ThreadPool.QueueUserWorkItem(readId);
           
        }

        public FingerPrivilegeInfo CurrentEmployee { get; private set; }

        /// <summary>
        /// Read from the cache on each access, but no change notification is raised for it.
        /// </summary>
        public string fingerInfomation
        {
            get
            {
                return string.Format("系统最大能录入{0}枚指纹", CacheManagement.Instance.MaxFingerCount);
            }
        }

        /// <summary>
        /// Redraws the list, since Finger raises no change notification and a slot may have just
        /// been captured or deleted, then picks the first unassigned finger in list order; leaves
        /// CurrentFinger unchanged when none is free.
        /// </summary>
        protected void setCurrentFinger()
        {
            InvokeWaitOnUIDispatcher(() => CollectionViewSource.GetDefaultView(fingerList).Refresh());
            foreach (Finger item in fingerList)
            {
                if (!item.bAssign)
                {
                    CurrentFinger = item;
                    break;
                }
            }
        }

        private Finger _currentFinger;
        public Finger CurrentFinger
        {
            get
            {
                return _currentFinger;
            }
            set
            {
                _currentFinger = value;
                RaisePropertyChanged("CurrentFinger");
            }
        }

        private RelayCommand _deleteFingerCommand;
        public RelayCommand deleteFingerCommand
        {
            get
            {
                if (_deleteFingerCommand == null)
                {
                    _deleteFingerCommand = new RelayCommand(doDelete);
                }

                return _deleteFingerCommand;
            }
        }

        /// <summary>
        /// Acts only on a selected slot with bAssign set; otherwise the command does nothing. The
        /// delete request is sent on the calling thread, and nothing is shown on success.
        /// </summary>
        protected virtual void doDelete()
        {
            if (CurrentFinger != null && CurrentFinger.bAssign)
            {
              
                if (!UserMessageBox.Confirm(string.Format("确认要删除{0}的指纹吗？", EnumToString.GetName(CurrentFinger.fingerAssign)), "系统信息"))
                    return;

                var ack = ComManagement.Instance.SendRequest<CmdAck>(new DeleteFingerID(CurrentFinger.fingerId));
                if (ack == CmdAck.Success)
                {
                    // The local slot is cleared only after a success ack, so a failed request
                    // leaves it as it was.
                    CurrentFinger.fingerId = 0;

                    // Refreshes the list and moves selection to the first free slot, which may be
                    // the one just cleared.
                    setCurrentFinger();
                }
                else
                {
                    UserMessageBox.Error("删除失败", "错误");
                }

            }
        }

        /// <summary>
        /// False while readId runs; readId sets it back to true on every exit, including when no
        /// employee is set.
        /// </summary>
        private bool _notReadingCardID = true;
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
        /// <summary>
        /// getFingerID sets this true at its start and false once it has shown its own conflict
        /// message, so readId then skips its success or failure text.
        /// </summary>
        protected bool showResult = true;
        private string _cardMemo;
        /// <summary>
        /// Result of the last read: zero means nothing usable was read or binding failed, and
        /// readId reports success for any other value while showResult is still true.
        /// </summary>
        protected byte fingerId;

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

        DataInfo.EmployeeManagement doEmployee = new DataInfo.EmployeeManagement();
        /// <summary>
        /// Close refuses to close while this is true.
        /// </summary>
        protected bool readingFinger;
        public ObservableCollection<Finger> fingerList { get; private set; }
      
        /// <summary>
        /// Runs on its own pool thread while readId counts down; clearing readingFinger is what ends
        /// readId's wait loop early.
        /// </summary>
        protected virtual void getFingerID(object obj)
        {
            showResult = true;
            if (CurrentEmployee != null)
            {
                // Cleared first so that a missing reply leaves zero, which readId reports as
                // failure.
                fingerId = 0;
                var ack = ComManagement.Instance.SendRequest<FingerResult>(new ReadFingerID());
                // With a null reply fingerId stays zero and only the flag is cleared below.
                if (ack != null)
                {
                    fingerId = ack.fingerId;
                    if (fingerId > 0)
                    {
                        // An ID held by the device cannot be bound; showResult is cleared inside
                        // the UI call so readId does not replace this text.
                        if (ack.holdBy == (byte)FingerHolderType.FH_DEVICE)
                        {
                            readingFinger = false;
                            InvokeWaitOnUIDispatcher(() =>
                                {
                                    UserMessageBox.Info("该指纹是特权指纹，不可以绑定到个人", "系统信息");
                                    showResult = false;
                                    RemoteInfoString = "该指纹是特权指纹，不可以绑定到个人";
                                });                           
                        }
                        if (ack.holdBy == (byte)FingerHolderType.FH_USER)
                        {
                            readingFinger = false;
                            // The owner name is looked up on this pool thread before the UI call;
                            // a blank or empty name falls back to a generic message.
                            var result = em.getEmployeeByFingerId(fingerId);
                            InvokeWaitOnUIDispatcher(() =>
                                {
                                    if (!string.IsNullOrWhiteSpace(result))
                                    {
                                        UserMessageBox.Info(string.Format("该指纹已绑定到{0}", result), "系统信息");
                                        RemoteInfoString = string.Format("该指纹已绑定到{0}", result);
                                    }
                                    else
                                    {
                                        UserMessageBox.Info("该指纹已绑定到其它人", "系统信息");
                                        RemoteInfoString = "该指纹已绑定到其它人";
                                    }
                                    showResult = false;
                                });                         
                        }

                        // Only an unheld ID is bound; handleResult puts fingerId back to zero if
                        // binding fails.
                        if (ack.holdBy == (byte)FingerHolderType.FH_NULL)
                        {                              
                            handleResult();
                        }
                    }
                }

                // Reached on every outcome once an employee is set, including a null reply or a
                // zero ID.
                readingFinger = false;
            }

        }

        /// <summary>
        /// Collects each ID bound successfully while this window is open, in binding order.
        /// </summary>
        public List<byte> ids = new List<byte>();

        /// <summary>
        /// Binds the read ID to the employee's card and the selected slot's finger position, then
        /// records it locally only after a success ack.
        /// </summary>
        protected virtual void handleResult()
        {
            if (ComManagement.Instance.SendRequest<CmdAck>(new BindingFinger(fingerId, (byte)CurrentEmployee.CardId, CurrentFinger.fingerAssign)) == CmdAck.Success)
            {
                // Stored on the slot only after the device confirms, so the next setCurrentFinger
                // skips this slot only after a successful binding.
                CurrentFinger.fingerId = fingerId;
                ids.Add(fingerId);
            }
            else
            {
                fingerId = 0;
            }

        }

        /// <summary>
        /// Shows the countdown while getFingerID waits on the reader. The result is judged only from
        /// fingerId and showResult after the loop ends.
        /// </summary>
        protected virtual void readId(object obj)
        {
            // Without an employee nothing is queued and only the flag below is restored.
            if (CurrentEmployee != null)
            {
                NotReadingCardID = false;

                RemoteInfoString = "请在60秒内录入指纹";

                // Set before the read is queued, so a quick reply that clears it is not undone;
                // the loop checks it once per second, so waiting stops at most about one second
                // after getFingerID clears it.
                readingFinger = true;
                System.Threading.ThreadPool.QueueUserWorkItem(getFingerID);
                DateTime start = System.DateTime.Now;
                //60秒超时,超时退出;
                while (readingFinger
                    && new TimeSpan(System.DateTime.Now.Ticks - start.Ticks).TotalSeconds < 60


                    )
                {
                    // Elapsed time is truncated to whole seconds, so after 2.7 s the text shows 58
                    // remaining; the loop ends when the read finishes or 60 s have passed.
                    Thread.Sleep(1000);
                    RemoteInfoString = "等待录入中,剩余" + (60 - (int)new TimeSpan(System.DateTime.Now.Ticks - start.Ticks).TotalSeconds) + "秒";

                }
                // Cleared here too so that after a timeout Close is allowed again, even if
                // getFingerID is still waiting on the device.
                readingFinger = false;


                // When getFingerID has already shown a conflict message, showResult is false and
                // this text is left alone.
                if (showResult)
                {
                    if (fingerId == 0)
                    {
                        RemoteInfoString = "录入失败";
                    }
                    else
                    {
                        RemoteInfoString = "录入成功";
                        // Moves selection on to the next free slot after a successful capture.
                        setCurrentFinger();
                    }
                }
            }

            NotReadingCardID = true;


        }

        private void doReading()
        {
            NotReadingCardID = false;
            System.Threading.ThreadPool.QueueUserWorkItem(readId);

        }


        private RelayCommand _saveCommand;
        private DataInfo.EmployeeManagement em = new DataInfo.EmployeeManagement();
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

        private void doSaveCommand()
        {

        }

        /// <summary>
        /// While a capture is in progress this shows an error and returns without closing; once
        /// readId's wait ends, by reply or by timeout, closing goes ahead.
        /// </summary>
        public override void Close()
        {
            if (readingFinger)
            {
                UserMessageBox.Error("正在集采指纹,请稍等...","错误");
                return;
            }
            base.Close();
        }

    }
}
