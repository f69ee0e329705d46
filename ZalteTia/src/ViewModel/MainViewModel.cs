/*
 * Drives the main access-control window. It logs in through a blocking dialog, then reads the
 * device info and fills CacheManagement's cache on a worker thread, and shows the device's event
 * records in a paged grid that can be filtered by date. Connection changes arrive as bool
 * messages, and a drop triggers reConnect, which closes the other windows, offers to export
 * unsaved events, shows the login dialog again and reloads. isLogining is set from login until
 * readDeviceInfo ends, and CanClose tracks whether loaded events still wait to be exported. Menu
 * commands open management dialogs, delete device events, and export or import permission data as
 * a .all file; for the combo device kind the export also reads each person's fingerprints from the
 * device.
 */
using SysaniaCommon; // ApplicationFilePath
using SysaniaCommon.Serializ;
using ZalteTia.Common;
using ZalteTia.Common.CustomControl; 
using ZalteTia.DataInfo; // CacheManagement
using ZalteTia.DataInfo.Package.OuputPackage;
using ZalteTia.Module.Message;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ZalteTia.ViewModel
{
    /// <summary>
    /// Builds on DataGridViewModelBase, whose MainGrid, _dataList, refresh hooks and export methods
    /// this class fills in or overrides.
    /// </summary>
    public class MainViewModel : DataGridViewModelBase
    {
        #region Constructor  

        /// <summary>
        /// True from the start of a login until readDeviceInfo finishes, and while it is true a
        /// disconnect message queues no reconnect. It is read and written both on the UI thread and
        /// on thread-pool threads.
        /// </summary>
        private bool isLogining;
        /// <summary>
        /// Taken only around the check-and-set in reConnect; the other writes to isLogining happen
        /// without it.
        /// </summary>
        private readonly object loginLock = new object();

        /// <summary>
        /// Registers for every bool sent through Messenger.Default. A true message marks the link
        /// as up. A false message marks it as down and, unless a login is running, queues reConnect
        /// on the thread pool so that the handler returns at once. The
        /// NotificationMessage&lt;bool&gt; sent by closeWaiting is a different message type and
        /// does not reach this handler.
        /// </summary>
        public MainViewModel()
        {
            // 注册网络掉线
            Messenger.Default.Register<bool>(this, (m) =>
            {
                DevStatus = m ? "连接中" : "断开";

                if (!m)
                {
                    if (!isLogining)
                    { // 正在登录时不再使用重连机制
                        System.Threading.ThreadPool.QueueUserWorkItem(reConnect);
                    }
                }
            });
        }
        #endregion

        /// <summary>
        /// Typed wrappers that let showError and showMessage be passed to InvokeWaitOnUIDispatcher
        /// with their arguments. Note the different parameter orders: (msg, info) and (exit, msg).
        /// </summary>
        private delegate void errorDelegate(string msg, bool info);
        private delegate void showMsgDelegate(bool exit, string msg);

        #region 方法
        /// <summary>
        /// Must run on the UI thread because it walks Application.Current.Windows; reConnect calls
        /// it through InvokeWaitOnUIDispatcher. Windows are matched by title, so only windows whose
        /// Title equals this Title, the main one included, stay open.
        /// </summary>
        private void closeWindowsAndOfferSave()
        {
            // 关闭其他窗口
            foreach (System.Windows.Window wnd in System.Windows.Application.Current.Windows)
            {
                if (wnd.Title != this.Title)
                {
                    wnd.Close();
                }
            }


            // Whether the user saves or declines, CanClose ends up true, so the same unsaved
            // events are not offered again after the reconnect.
            if (!CanClose)
            {
                if (UserMessageBox.Confirm("记录未保存，确认要保存？", "系统信息"))
                {
                    doExportExcel();
                }
                CanClose = true;
            }  
        }

        /// <summary>
        /// Runs on a thread-pool thread. The isLogining check and set, taken together under a lock,
        /// stop two reconnects from overlapping. isLogining is cleared only at the end of
        /// readDeviceInfo, which this method queues.
        /// </summary>
        private void reConnect(object obj)
        {
            bool start;
            lock (loginLock) { start = !isLogining; isLogining = true; }
            if (start)
            { 
                ShowPicture = true; 

                // Clearing the list and eventLoaded makes the next doRefresh read events from the
                // device again instead of reusing the cached EventList, which may belong to the
                // lost connection.
                _dataList.Clear();
                eventLoaded = false;
                // CanWait stays false until doRefresh has made its first device read after this
                // reconnect.
                this.CanWait = false;
                // Waits on the UI thread, so the other windows are closed and the save offer is
                // answered before the login dialog opens.
                InvokeWaitOnUIDispatcher(this.closeWindowsAndOfferSave); 

                // 登录界面是阻塞的
                InvokeWaitOnUIDispatcher(() => doShowDialog<LoginViewModel>());

                // Runs once the login dialog has returned. The device reads and the cache reload
                // then move to another worker, and isLogining stays true until that worker ends.
                CacheManagement.Instance.reConnect();

                System.Threading.ThreadPool.QueueUserWorkItem(readDeviceInfo);
            } 

        }

        /// <summary>
        /// closeWindowsAndOfferSave compares window titles with this value, so the main window
        /// keeps this exact title, version included.
        /// </summary>
        public override string Title
        {
            get
            {
                return "Aland联动系统－门禁管理 V" + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }

        /// <summary>
        /// Runs the first login. isLogining is set before the blocking login dialog, so a
        /// disconnect message that arrives during login queues no reconnect. The method then
        /// applies the device-kind settings, rebuilds the grid and hands the device reads to
        /// readDeviceInfo, which clears the flag. CanClose starts true because no events are loaded
        /// yet.
        /// </summary>
        protected override void doLoading()
        {   
            CanClose = true;
            isLogining = true; 
            doShowDialog<LoginViewModel>();

            // MaxEmployees must be set before readDeviceInfo is queued, because loadCache uses it
            // to size the waiting dialog.
            if (ServerType.deviceType == DeviceType.FINGER)
            {
                // 89: the fingerprint kind's limit, as written beside MaxEmployees (MaxFingerCount).
                CacheManagement.MaxEmployees = 89;

                // Fingerprint devices hide the import and export commands.
                ShowImportExport = false;
            } 

            // The grid is rebuilt after login for every kind, so doInitDataGrid sees the device
            // type chosen at login (the fingerprint columns, the combo's 人员号 column).
            doInitDataGrid();

            System.Threading.ThreadPool.QueueUserWorkItem(readDeviceInfo);
        }
         

        /// <summary>
        /// 显示自定义msg，exit决定是显示错误消息并退出进程，还是显示提示消息
        /// 当提示错误无法正常联动，后续操作需要退出程序时
        /// </summary>
        /// <param name="exit"></param>
        /// <param name="msg"></param>
        void showMessage(bool exit, string msg)
        {
            // With exit true, the process ends with code -1 once the error box returns, so nothing
            // after the call runs.
            if (exit)
            { 
                UserMessageBox.Error(msg, "错误");
                Environment.Exit(-1);
            }
            else
                UserMessageBox.Info(msg, "系统信息");
        }

        /// <summary>
        /// Runs on a thread-pool thread after each login. It first sets the device clock, then
        /// reads the device info and, only if that read is non-null, also reads the version and
        /// device time. It announces the changes to the bindings and then tries loadCache up to
        /// three times.
        /// </summary>
        void readDeviceInfo(object obj)
        { 
            // 设置设备时间
            ComManagement.Instance.SendRequest<CmdAck>(new WriteDeviceTime()); 
            // 获取设备初始状态
            DevInfo = ComManagement.Instance.SendRequest<DeviceInfo>(new ReadDeviceInfo());
            // A failed read leaves DevInfo null, and doRefresh then skips loading events.
            if (DevInfo != null)
            {  
                DevInfo.Version = ComManagement.Instance.SendRequest<string>(new ReadVersion()); 

                DevInfo.DevTime = ComManagement.Instance.SendRequest<DateTime>(new ReadDeviceTime());

            }

            // DevInfo has a private auto setter that raises nothing, so the change is announced
            // here. showNCard is raised too because the device kind is settled at login.
            RaisePropertyChanged("DevInfo");
            RaisePropertyChanged("showNCard");

            // Trace: a failure at i=0 or i=1 shows a blocking notice and retries; a failure at i=2
            // shows an error and exits the process through showMessage; a success at any i breaks
            // out. The loop therefore never falls through after three failures.
            for (int i = 0; i < 3; i++)
            {
                // 读取设备数据内部输出了log
                if (loadCache())
                {
                    break;
                }
                else
                {
                    // 最后一次失败
                    if (i < 2)
                        InvokeWaitOnUIDispatcher(new showMsgDelegate(showMessage), false, "读取权限数据失败,点击确定重新开始。");
                    else
                        InvokeWaitOnUIDispatcher(new showMsgDelegate(showMessage), true, "读取权限数据失败,程序即将退出。");

                }
            }


            // Cleared only after the cache load, so a disconnect message during loading queues no
            // second reconnect.
            isLogining = false;
        }

        /// <summary>
        /// Shows the waiting dialog sized to the expected number of steps and runs
        /// CacheManagement's load on the calling worker. It closes the dialog whether the load
        /// succeeded or not, and returns the result to the retry loop in readDeviceInfo.
        /// </summary>
        bool loadCache()
        { 
            if (ServerType.deviceType == DeviceType.COMBO)
            {
                // The count is the expected progress total: MaxEmployees + MaxTimeGroup +
                // MaxPrivilegeGroup steps, plus the combo device's extra MaxNCardGroup + 1.
                showWaiting(CacheManagement.MaxEmployees + CacheManagement.MaxTimeGroup + CacheManagement.MaxPrivilegeGroup
                    + CacheManagement.MaxNCardGroup + 1);
            }
            else
            {
                showWaiting(CacheManagement.MaxEmployees + CacheManagement.MaxTimeGroup + CacheManagement.MaxPrivilegeGroup);
            }
            var result = CacheManagement.Instance.loadCache();  
            closeWaiting();
            return result;
        }

        /// <summary>
        /// count is passed to WaitingViewModel as its expected total. Callers with no known total
        /// pass 0 (combo export) or 1 (event deletion).
        /// </summary>
        private void showWaiting(int count)
        {
            InvokeOnUIDispatcher(() =>
            {
                base.doShowDialog<WaitingViewModel>(count);
            });
        }

        /// <summary>
        /// The waiting dialog is not closed through a reference to it. Instead a
        /// NotificationMessage&lt;bool&gt; carrying false is sent on the UI thread, so each
        /// showWaiting needs one matching closeWaiting, early returns included.
        /// </summary>
        private void closeWaiting()
        {
            InvokeOnUIDispatcher(() =>
            { // 关闭等待界面 
                Messenger.Default.Send<GalaSoft.MvvmLight.Messaging.NotificationMessage<bool>>(
                    new GalaSoft.MvvmLight.Messaging.NotificationMessage<bool>(false, "")); 
            });
        }

        #region 复合机
        /// <summary>
        /// The admin-card commands depend on this. It is raised by name in readDeviceInfo after
        /// login.
        /// </summary>
        public bool showNCard
        {
            get
            {
                return ServerType.deviceType == DeviceType.COMBO;
            }
        }

        #endregion

        #region Command

        /// <summary>
        /// Each command below is created on first read and kept in its field, so every binding gets
        /// the same RelayCommand instance.
        /// </summary>
        private RelayCommand _getRecordListCommand;
        /// <summary>获取事件记录</summary>
        public RelayCommand GetRecordListCommand
        {
            get
            { return _getRecordListCommand ?? (_getRecordListCommand = new RelayCommand(doGetRecordListCommand)); }
        }
        /// <summary>
        /// Starts the grid refresh through the base class, then hides the picture, which login and
        /// reConnect show again.
        /// </summary>
        private void doGetRecordListCommand()
        {
            doStartRefresh();

            if (ShowPicture)
                ShowPicture = false;

        }

        private RelayCommand _employeeManagementCommand;
        /// <summary>人员管理 </summary>
        public RelayCommand EmployeeManagementCommand
        {
            get
            {
                return _employeeManagementCommand ?? (_employeeManagementCommand
                    = new RelayCommand(doEmployeeManagement));
            }
        }

        private void doEmployeeManagement()
        {
            doShowDialog<EmployeeManagementViewModel>();
        }

        private RelayCommand _timeGroupCommand;
        /// <summary>时段组管理</summary>
        public RelayCommand TimeGroupCommand
        {
            get
            {
                return _timeGroupCommand ?? (_timeGroupCommand = new RelayCommand(doTimeGroup));
            }
        }

        private void doTimeGroup()
        {
            doShowDialog<TimeGroupManagementViewModel>();
        }


        private RelayCommand _privilegeGroupCommand;
        /// <summary>权限组管理</summary>
        public RelayCommand PrivilegeGroupCommand
        {
            get
            {
                return _privilegeGroupCommand ?? (_privilegeGroupCommand
                    = new RelayCommand(doPrivilegeGroup));
            }
        }

        private void doPrivilegeGroup()
        {
            doShowDialog<PrivilegeGroupManagementViewModel>();
        }

        private RelayCommand _nCardCommand;
        /// <summary>管线员设置</summary>
        public RelayCommand NCardCommand
        {
            get
            {
                return _nCardCommand ?? (_nCardCommand = new RelayCommand(doNCard));
            }
        }

        private void doNCard()
        {
            doShowDialog<NCardEditViewModel>();
        }

        private RelayCommand _nCardGroupCommand;
        /// <summary>管线员组设置</summary>
        public RelayCommand NCardGroupCommand
        {
            get
            {
                return _nCardGroupCommand ?? (_nCardGroupCommand = new RelayCommand(doNCardGroup));
            }
        }

        private void doNCardGroup()
        {
            doShowDialog<NGroupManagementViewModel>();
        }

        private RelayCommand _deleteRecordCommand;
        /// <summary>删除事件记录</summary>
        public RelayCommand DeleteRecordCommand
        {
            get
            {
                return _deleteRecordCommand ?? (_deleteRecordCommand
                    = new RelayCommand(doDeleteRecordEvent));
            }
        }

        /// <summary>
        /// Two confirmations guard the deletion. The device request runs on a thread-pool thread
        /// under a waiting dialog with a total of 1. The cached EventList and eventLoaded are left
        /// unchanged, so the grid keeps the events read earlier until the next reconnect.
        /// </summary>
        private void doDeleteRecordEvent()
        {
            if (UserMessageBox.Confirm("你确定要删除控制器里的事件记录吗？", "删除事件记录"))
            {
                if (UserMessageBox.Confirm("选择是，将删除控制器里所有的事件记录！！！", "系统信息"))
                {
                    showWaiting(1);
                    System.Threading.ThreadPool.QueueUserWorkItem((s) =>
                    {
                        ComManagement.Instance.SendRequest<CmdAck>(new DeleteAllEvent());
                        closeWaiting();
                    });
                }
            }
        }

        private RelayCommand _changeComboModeCommand;
        /// <summary>切换工作模式</summary>
        public RelayCommand ChangeComboModeCommand
        {
            get
            {
                return _changeComboModeCommand ?? (_changeComboModeCommand
                    = new RelayCommand(doChangeComboMode));
            }
        }

        void doChangeComboMode()
        {
            doShowDialog<ChangeComboModeViewModel>();
        }

        private RelayCommand _changeAdminPasswordCommand;
        /// <summary> 修改管理密码  </summary> 
        public RelayCommand ChangeAdminPasswordCommand
        {
            get
            {
                return _changeAdminPasswordCommand ?? (_changeAdminPasswordCommand
                    = new RelayCommand(doChangeAdminPassword));
            }
        }

        private void doChangeAdminPassword()
        {
            doShowDialog<ChangeAdminPasswordViewModel>();
        }

        private RelayCommand _changePublicPasswordCommand;
        /// <summary>修改公用密码</summary> 
        public RelayCommand ChangePublicPasswordCommand
        {
            get
            {
                return _changePublicPasswordCommand ?? (_changePublicPasswordCommand = new RelayCommand(doChangePublicPassword));
            }
        }

        private void doChangePublicPassword()
        {
            doShowDialog<ChangePublicPasswordViewModel>();
        }

        private RelayCommand _saveDataCommand;
        /// <summary>从基站到上位机</summary>
        public RelayCommand SaveDataCommand
        {
            get
            {
                return _saveDataCommand ?? (_saveDataCommand = new RelayCommand(doSaveData));
            }
        }

        /// <summary>
        /// Creates the 权限数据 folder under the executable path on every read where it is missing, so
        /// both file dialogs open in a folder that exists.
        /// </summary>
        private string FilePath
        {
            get
            {
                if (!System.IO.Directory.Exists(System.IO.Path.Combine(ApplicationFilePath.excutePath, "权限数据")))
                    System.IO.Directory.CreateDirectory(System.IO.Path.Combine(ApplicationFilePath.excutePath, "权限数据"));
                return System.IO.Path.Combine(ApplicationFilePath.excutePath, "权限数据");
            }
        }
         
        /// <summary>
        /// Shared by the export and import dialogs, so both show .all files.
        /// </summary>
        string FileFilter
        {
            get
            {
                return "权限数据 (*.all)|*.all"; 
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread with the chosen file name as its state. For each cached
        /// employee of the combo kind, it probes finger slots 1 to 10 and, for each finger present,
        /// reads four chunks into one 512-byte template. A chunk that is null or of any other
        /// length ends the export at once with a message naming the person and finger, and no file
        /// is written. Otherwise the fingerprints, admin card data, public password, employees and
        /// groups are serialized to the file.
        /// </summary>
        void doSaveComboData(object obj)
        {
            string fileName = obj as string;
            showWaiting(0);

            ComboSaveDataCollection collection = new ComboSaveDataCollection();

            collection.fingerList = new List<FingerData>();
            collection.nCard = CacheManagement.Instance.nCard;
            collection.ncardGroupList = CacheManagement.Instance.nGroupList;

            foreach (var employee in CacheManagement.Instance.Employees.Values)
            {
                ComboPrivilegeInfo info = employee as ComboPrivilegeInfo;
                if (info != null)
                {
                    // i runs from 1 to 10 and serves both as the fingerId stored and as the
                    // FingerAssign value named in the failure message.
                    for (byte i = 1; i < 11; i++)
                    {
                        // 检测指纹存在
                        if (ComManagement.Instance.SendRequest<CmdAck>(new CheckFingerData(i, info.personId)) ==
                            CmdAck.Success)
                        {
                            // 读取指纹数据
                            FingerData data = new FingerData();
                            data.fingerId = i;
                            data.personId = info.personId;

                            byte[] bytes = new byte[512];
                            bool readError = false;

                            // Chunk j is copied to offset j*128: j=0 fills bytes 0 to 127 and j=3
                            // fills bytes 384 to 511, so four good chunks fill the buffer exactly.
                            for (byte j = 0; j < 4; j++)
                            {
                                var fingers = ComManagement.Instance.SendRequest<byte[]>(new ReadFingerData(j));
                                if (fingers != null && fingers.Length == 128)
                                {
                                    Array.Copy(fingers, 0, bytes, j * 128, 128);
                                }
                                else
                                {
                                    readError = true;
                                    break;
                                }
                            }

                            // The waiting dialog is closed before the blocking message, so it is
                            // not left open over the message box.
                            if (readError)
                            {
                                closeWaiting();
                                showMsg(string.Format("人员{0}({1},手指：{2}，获取失败！)", info.Name, info.Sid, EnumToString.GetName((FingerAssign)i)));
                                
                                return;
                            }

                            data.data = bytes;
                            if (collection.fingerList == null)
                                collection.fingerList = new List<FingerData>();

                            collection.fingerList.Add(data);
                        }

                    }
                }
            }
            // fingerList was created before the loop, so the count is 0 when no finger was found.
            Logger.Debug(string.Format("总计获取到{0}枚指纹", collection.fingerList.Count));
            // 公用密码读取
            collection.readPublicPassword();
            collection.Employees = CacheManagement.Instance.Employees;
            collection.PriGroupList = CacheManagement.Instance.PriGroupList;
            collection.TimeGroupList = CacheManagement.Instance.TimeGroupList;
             
            closeWaiting();

            // showMsg moves the result box to the UI thread because this method runs on a worker.
            if (serHelper.Serialize(fileName, collection))
            {
                showMsg("导出成功", true);
            }
            else
                showMsg("导出失败");
        }

        /// <summary>
        /// Runs on the UI thread. For the combo kind the export moves to a thread-pool thread,
        /// since it asks the device for every finger. The other kinds serialize the public password
        /// and the cached employees and groups right here, with no waiting dialog.
        /// </summary>
        void doSaveData()
        {
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                dlg.InitialDirectory = FilePath;
                // The default name is 权限数据 followed by today's date as yyyy_MM_dd; the import
                // dialog proposes the same name.
                dlg.FileName = string.Format("{0}_{1}", "权限数据", System.DateTime.Now.ToString("yyyy_MM_dd"));
                dlg.Filter = FileFilter;

                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    SaveDataCollection collection = new SaveDataCollection();
                    if (ServerType.deviceType == DeviceType.COMBO)
                    {
                        System.Threading.ThreadPool.QueueUserWorkItem(doSaveComboData, dlg.FileName);
                    }
                    else
                    {
                        // 公用密码读取
                        collection.readPublicPassword();
                        collection.Employees = CacheManagement.Instance.Employees;
                        collection.PriGroupList = CacheManagement.Instance.PriGroupList;
                        collection.TimeGroupList = CacheManagement.Instance.TimeGroupList;

                        if (serHelper.Serialize(dlg.FileName, collection))
                        {
                            UserMessageBox.Info("导出成功", "系统信息");
                        }
                        else
                            UserMessageBox.Error("导出失败", "错误");
                    }

                }
            }
        }

        private RelayCommand _downloadDataCommand;
        /// <summary>从上位机到基站</summary>
        public RelayCommand DownloadDataCommand
        {
            get
            {
                return _downloadDataCommand ?? (_downloadDataCommand = new RelayCommand(doDownloadData));
            }
        }

        /// <summary>
        /// info true shows an information box; false shows an error box.
        /// </summary>
        void showError(string msg, bool info)
        {
            if (info)
                UserMessageBox.Info(msg, "系统信息");
            else
                UserMessageBox.Error(msg, "错误");
        }

        /// <summary>
        /// Blocks the calling worker until the box is closed. info defaults to false, so a call
        /// without it shows an error.
        /// </summary>
        protected void showMsg(string msg, bool info = false)
        {
            InvokeWaitOnUIDispatcher(new errorDelegate(showError), msg, info);
        }

        /// <summary>
        /// Runs on a thread-pool thread, with the collection's Count as the waiting total. State
        /// that is not a SaveDataCollection is ignored without a message; combo collections qualify
        /// because doDownloadData holds them in that type.
        /// </summary>
        void downloadAll(object obj)
        {
            var data = obj as SaveDataCollection;
            if (data != null)
            {
                showWaiting(data.Count);
                var result = data.downloadData();
                closeWaiting();
                if (result)
                {
                    showMsg("导入成功", true);
                }
                else
                    showMsg("导入失败，请重试！");
            }
        }

        /// <summary>
        /// Offers to export unsaved events first; declining leaves CanClose false. Once the user
        /// agrees to replace the device's permission data and picks a file, the file is read as the
        /// collection type of the current device kind. A non-null result is then written to the
        /// device by downloadAll on the thread pool.
        /// </summary>
        void doDownloadData()
        {
            if (!CanClose)
            {
                if (UserMessageBox.Confirm("记录未保存，确认要保存？", "系统信息"))
                {
                    doExportExcel();
                }
            }

            if (!UserMessageBox.Confirm("导入数据之前，需要删除原控制器所有权限数据，是否继续？", "系统信息"))
            {
                return;
            }
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.InitialDirectory = FilePath;
                dlg.FileName = string.Format("{0}_{1}", "权限数据", System.DateTime.Now.ToString("yyyy_MM_dd"));
                dlg.Filter = FileFilter;
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    SaveDataCollection collection = null;
                    // The type read follows the device kind chosen at login, not anything stored
                    // in the file.
                    if (ServerType.deviceType == DeviceType.COMBO)
                    {
                        collection = serHelper.DeSerialize<ComboSaveDataCollection>(dlg.FileName);
                    }
                    else
                    {
                        collection = serHelper.DeSerialize<SaveDataCollection>(dlg.FileName);
                    }
                    if (collection != null)
                    {
                        System.Threading.ThreadPool.QueueUserWorkItem(downloadAll, collection);
                    }
                    else
                        UserMessageBox.Error("读取失败", "错误");
                }
            }
        } 

        #endregion

        /// <summary>
        /// Starts true; doLoading sets it to false for fingerprint devices.
        /// </summary>
        private bool _showImportExport = true;
         
        public bool ShowImportExport
        { 
            get { return _showImportExport; } 
            set { _showImportExport = value;
            RaisePropertyChanged("ShowImportExport");
            } 
        }

        private string _test;
public string Test
        {
            get { return _test; }
            set { _test = value;
            RaisePropertyChanged("Test");
            }
        }

        

         

        /// <summary>
        /// Written by readDeviceInfo on a worker. It stays null until a read succeeds and becomes
        /// null again after a failed read. doRefresh takes the event position and the overload flag
        /// from it.
        /// </summary>
        public DeviceInfo DevInfo { get; private set; }
           
        /// <summary>
        /// Starts as 断开 and then follows each bool connection message.
        /// </summary>
        private string _devStatus = "断开";
        /// <summary>设备连接状态</summary>
        public string DevStatus
        {
            get { return _devStatus; }
            set { _devStatus = value;
            RaisePropertyChanged("DevStatus");
            }
        }

        /// <summary>
        /// True after login and after reConnect; false once the event list is first requested.
        /// </summary>
        private bool _showPicture = true;
        public bool ShowPicture
        {
            get { return _showPicture; }
            set { _showPicture = value;
            RaisePropertyChanged("ShowPicture");
            }
        }

        /// <summary>
        /// 是否已经加载过事件记录了？
        /// </summary>
        private bool eventLoaded = false;

        #region 时间查询相关
        /// <summary>
        /// Used both to write and to read the .all permission files.
        /// </summary>
        private SerializObject serHelper = new SerializObject();
        private DateTime _startTime = DateTime.Today; 
        public DateTime StartTime
        {
            get { return _startTime; }
            set { _startTime = value;
            RaisePropertyChanged("StartTime");
            }
        }
        private DateTime _endTime = DateTime.Today; 
        public DateTime EndTime
        {
            get { return _endTime; }
            set { _endTime = value;
            RaisePropertyChanged("EndTime");
            }
        }

        /// <summary>
        /// doShowCondition clears it. A valid date query sets it back to true, while a query
        /// rejected for its order leaves it false.
        /// </summary>
        private bool _showIcon = true; 
        public bool ShowIcon
        {
            get { return _showIcon; }
            set { _showIcon = value;
            RaisePropertyChanged("ShowIcon");
            }
        }


        private RelayCommand _showConditionCommand;
        /// <summary>主菜单切换 </summary>
        public RelayCommand ShowConditionCommand
        {
            get
            {
                return _showConditionCommand ?? (_showConditionCommand
                    = new RelayCommand(doShowCondition));
            }
        }

        private RelayCommand<DateTime[]> _inqueryByDateCommand;
        /// <summary>按日期查询 </summary>
        public RelayCommand<DateTime[]> InqueryByDateCommand
        {
            get
            {
                return _inqueryByDateCommand ?? (_inqueryByDateCommand
                    = new RelayCommand<DateTime[]>(doInqueryByDate));
            }
        }
         
        void doShowCondition()
        {
            ShowIcon = false;
        }
        private DateTime getTimeByName(string name)
        {
            var dtpicker = MainGrid.FindAncestor<ZalteTia.Common.CustomControl.DateTimePicker>();
            

            return DateTime.Now;

        }

        /// <summary>
        /// Does nothing unless exactly two times are given. The start is cut back to midnight and
        /// the end is moved to the last second of its day. For example, day D at 15:00 and day D+4
        /// at 09:00 give D 00:00:00 to D+4 23:59:59. A same-day query passes the check; only a
        /// start day after the end day is rejected.
        /// </summary>
        private void doInqueryByDate(DateTime[] times)
        { 
            if (times != null && times.Length == 2)
            {
                var startTime = times[0].Date;
                var endTime = times[1].Date.AddDays(1).AddSeconds(-1);


                if (startTime.Ticks >= endTime.Ticks)
                {
                    UserMessageBox.Error("查询：开始时间大于结束时间", "错误");
                    return;
                }

                // Filters the cached events only and sends no device request. Both ends are
                // included, so events at midnight of the start day and in the end day's last
                // second are kept.
                var query = from info in CacheManagement.Instance.EventList where info.eventTime.Ticks >= startTime.Ticks && info.eventTime.Ticks <= endTime.Ticks select info;

                // The grid's list is replaced by the filtered events and redrawn with
                // doRefreshManually; the device is not read again.
                _dataList.Clear();
                if(query != null)
                {
                    _dataList.AddRange(query);
                    doRefreshManually();
                }

                ShowIcon = true;
            }
        }
         
        #endregion

        #region 帮助
        private RelayCommand _helpCommand;
        /// <summary> 帮助  </summary> 
        public RelayCommand HelpCommand
        {
            get
            {
                return _helpCommand ?? (_helpCommand = new RelayCommand(doHelp));
            }
        }

        /// <summary>
        /// Creates the 帮助 folder under the executable path on every read where it is missing.
        /// </summary>
        private string HelpPath
        {
            get
            {
                if (!System.IO.Directory.Exists(System.IO.Path.Combine(ApplicationFilePath.excutePath, "帮助")))
                    System.IO.Directory.CreateDirectory(System.IO.Path.Combine(ApplicationFilePath.excutePath, "帮助"));
                return System.IO.Path.Combine(ApplicationFilePath.excutePath, "帮助");
            }
        }

         
        /// <summary>
        /// Any exception from starting the document is logged and shown as an error box.
        /// </summary>
        void doHelp()
        {
            try
            {
                // On .NET (Core) Process.Start opens a document only through the shell.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(System.IO.Path.Combine(HelpPath , "联动系统-门禁管理使用说明.doc")) { UseShellExecute = true });
            }
            catch (Exception e)
            {
                Logger.Exception("打开帮助文档出错", e);
                UserMessageBox.Error("打开帮助文档出错，可能未安装Word程序", "错误");
            }
        }

        #endregion

         
        public override string DataGridTittle
        {
            get
            {
                return "事件记录";
            }
        } 

        /// <summary>
        /// Turns off the add, edit, delete and print buttons, sets 30 rows per page and rebuilds
        /// the columns. Every kind gets time, event name and door type. Fingerprint devices add
        /// finger number and finger name, combo devices add 人员号, and all kinds then get holder
        /// name, employee ID, permission info and result. Columns.Clear comes first, so a second
        /// call does not duplicate columns.
        /// </summary>
        public override void doInitDataGrid()
        {
            // 记载事件记录
            AddButtonVisibility = false;
            EditButtonVisibility = false;
            DeleteButtonVisibility = false;
            ItemsCountPerPage = 30;
            autoStart = false;
             
            CanWait = false;

            MainGrid.Columns.Clear();
            MainGrid.Columns.Add(new System.Windows.Controls.DataGridTextColumn()
            {
                Header = "事件时间",
                Binding = new System.Windows.Data.Binding("eventTime")
                {
                    Mode = System.Windows.Data.BindingMode.OneWay,
                    StringFormat = "yyyy/MM/dd HH:mm:ss"
                }
            });
            MainGrid.Columns.Add(new System.Windows.Controls.DataGridTextColumn()
            {
                Header = "事件名称",
                Binding = new System.Windows.Data.Binding("EventName")
                {
                    Mode = System.Windows.Data.BindingMode.OneWay
                }
            });
            MainGrid.Columns.Add(new System.Windows.Controls.DataGridTextColumn()
            {
                Header = "门类型",
                Binding = new System.Windows.Data.Binding("DoorType")
                {
                    Mode = System.Windows.Data.BindingMode.OneWay
                }
            });

            if (ServerType.deviceType == DeviceType.FINGER)
            {
                MainGrid.Columns.Add(new System.Windows.Controls.DataGridTextColumn()
                {
                    Header = "指纹号",
                    Binding = new System.Windows.Data.Binding("fingerId")
                    {
                        Mode = System.Windows.Data.BindingMode.OneWay
                    }
                });
                MainGrid.Columns.Add(new System.Windows.Controls.DataGridTextColumn()
                {
                    Header = "手指",
                    Binding = new System.Windows.Data.Binding("FingerName")
                    {
                        Mode = System.Windows.Data.BindingMode.OneWay
                    }
                });
            }
            else if (ServerType.deviceType == DeviceType.COMBO)
            {
                MainGrid.Columns.Add(new System.Windows.Controls.DataGridTextColumn()
                {
                    Header = "人员号",
                    Binding = new System.Windows.Data.Binding("CardIDString")
                    {
                        Mode = System.Windows.Data.BindingMode.OneWay
                    }
                });
            }
            // The CardHolder columns use nested binding paths, so an event whose CardHolder is
            // null shows empty cells there.
            MainGrid.Columns.Add(new System.Windows.Controls.DataGridTextColumn()
            {
                Header = "姓名",
                Binding = new System.Windows.Data.Binding("CardHolder.Name")
                {
                    Mode = System.Windows.Data.BindingMode.OneWay
                }
            });
            MainGrid.Columns.Add(new System.Windows.Controls.DataGridTextColumn()
            {
                Header = "工号",
                Binding = new System.Windows.Data.Binding("CardHolder.EmployeeID")
                {
                    Mode = System.Windows.Data.BindingMode.OneWay
                }
            });

            MainGrid.Columns.Add(new System.Windows.Controls.DataGridTextColumn()
            {
                Header = "权限信息",
                Binding = new System.Windows.Data.Binding("CardHolder.PriInfo")
                {
                    Mode = System.Windows.Data.BindingMode.OneWay
                }
            });

            MainGrid.Columns.Add(new System.Windows.Controls.DataGridTextColumn()
            {
                Header = "验证结果",
                Binding = new System.Windows.Data.Binding("ResultString")
                {
                    Mode = System.Windows.Data.BindingMode.OneWay
                }
            });

            PrintButtonVisibility = false;


            CustomeUserControlVisibility = true;
            // The grid's custom area shows the date-query template loaded from this component's
            // resources.
            CustomeDataTemplate = generateDataTemplate<System.Windows.DataTemplate>(@"/ZalteTia;Component/Views/DateQueryTemplate.xaml");
        }

        /// <summary>
        /// Reads events from the device only while eventLoaded is false, that is, the first time
        /// after login or reconnect; later refreshes refill the grid from the cached EventList. A
        /// failed read shows a notice and leaves eventLoaded false, so the next refresh asks the
        /// device again. CanWait becomes true after the first attempt, even when DevInfo is null.
        /// </summary>
        public override void doRefresh()
        {
            _dataList.Clear();
            if (!eventLoaded)
            {
                if (DevInfo != null)
                {   //读取最新DevInfo 
                    int totalCount = 0;
                    // The waiting total is MaxEventCount when the overload flag is set; otherwise
                    // it is the device's event position.
                    if (DevInfo.OverLoadFlag)
                    { 
                        totalCount = CacheManagement.MaxEventCount;
                    }
                    else
                    {
                        totalCount = DevInfo.eventPosition;
                    }
                    
                    //读取事件只有跨字节了 
                    if (ServerType.deviceType == DeviceType.COMBO)
                    {
                        // Integer division: a position of 800 gives a total of 100, and 7 gives 0.
                        totalCount = totalCount / 8;
                    }

                    showWaiting(totalCount); 
                    eventLoaded = CacheManagement.Instance.LoadEventList(DevInfo.eventPosition, DevInfo.OverLoadFlag);
                    closeWaiting();
                    if (!eventLoaded)
                    {
                        InvokeWaitOnUIDispatcher(new showMsgDelegate(showMessage), false, "读取事件出现错误，请重新再试");
                    }
                    else
                    {
                        _dataList.AddRange(CacheManagement.Instance.EventList);
                        if (CacheManagement.Instance.EventList.Count > 0)
                        {
                            // Loaded events mark the window as unsaved, so exit, import and
                            // reconnect offer an Excel export first.
                            CanClose = false;
                        }
                    }
                }
                CanWait = true;
            }
            else
            {
                _dataList.AddRange(CacheManagement.Instance.EventList);
            }
        }


        #region  停止刷新，开启关闭所有窗口功能

        /// <summary>
        /// Each export or print override sets CanClose to true after the base work, marking the
        /// loaded events as saved.
        /// </summary>
        protected override void doExportExcel()
        {
            base.doExportExcel();
            CanClose = true;
        }

        protected override void doExportPdf()
        {
            base.doExportPdf();
            CanClose = true;
        }

        protected override void doPrint()
        {
            base.doPrint();
            CanClose = true;
        }

        /// <summary>
        /// False only while loaded events have not been exported, printed or dismissed. doExit,
        /// doDownloadData and closeWindowsAndOfferSave check it.
        /// </summary>
        public bool CanClose { get; private set; }

        #region Exit

        private RelayCommand _exitCommand;
        /// <summary>退出系统</summary>
        public RelayCommand ExitCommand
        {
            get
            {
                return _exitCommand ?? (_exitCommand = new RelayCommand(doExit));
            }
        }

        /// <summary>
        /// Only updates CanClose. Confirming exports to Excel, which sets it to true, and declining
        /// sets it to true directly. Nothing here closes a window.
        /// </summary>
        private void doExit()
        {
            if (!CanClose)
            {
                if (UserMessageBox.Confirm("记录未保存，确认要保存？", "系统信息"))
                {
                    doExportExcel();
                }
                else
                {
                    CanClose = true;
                }
            }

        }


        #endregion

        #endregion

        #endregion
    }
}
