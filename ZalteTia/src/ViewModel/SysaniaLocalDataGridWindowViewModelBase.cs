/*
 * Abstract base for data-grid windows whose rows, held in _dataList, can be loaded from a file,
 * saved to a file and handed to a subclass routine for sending to the device. Import replaces the
 * rows with the file's contents, and both Import and Download queue the subclass's doDownloadData
 * on a thread-pool thread when rows exist. Export writes the current rows through the same
 * serializer. Since doDownloadData runs off the UI thread, the waiting, confirm and error helpers
 * marshal their work onto the UI dispatcher. Subclasses supply the dialog folder, the file filter
 * and the download routine.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using SysaniaCommon;
using ZalteTia.Common.CustomControl;
using ZalteTia.Module;
using ZalteTia.Common;
using GalaSoft.MvvmLight.Command;
using ZalteTia.Module.Message;
using System.Threading;
using GalaSoft.MvvmLight.Messaging;
using MessageBox = System.Windows.Forms.MessageBox;
namespace ZalteTia.ViewModel
{
 public abstract class SysaniaLocalDataGridWindowViewModelBase<TWindow> : DataGridWindowViewModelBase<TWindow>
        where TWindow : IWindow
    {
        
        private RelayCommand _importCommand;
        private RelayCommand _exportCommand;
        private RelayCommand _downloadCommand;

        /// <summary>
        /// 文件保存导出路径
        /// </summary>
        protected abstract string FilePath { get;}
        
        /// <summary>
        /// 文件Filter
        /// </summary>
        protected abstract string FileFilter { get; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="title"></param>
        public SysaniaLocalDataGridWindowViewModelBase(string title)
            : base(title)
        { }
        /// <summary>
        /// 加载DataGrid
        /// </summary>
        public override void doInitDataGrid()
        {
            // Switches the grid to a custom user control whose row template is loaded from a XAML
            // resource in this assembly.
            this.CustomeUserControlVisibility = true;

            this.CustomeDataTemplate = generateDataTemplate<DataTemplate>("/ZalteTia;Component/Views/PriDataTemplate.xaml");

        }
        /// <summary>
        /// 从XML文件加载数据命令
        /// </summary>
        public RelayCommand ImportCommand
        {
            get
            {
                if (_importCommand == null)
                {
                    _importCommand = new RelayCommand(doImport);
                }
                return _importCommand;
            }
        }

        /// <summary>
        /// 加载命令
        /// </summary>
        protected virtual void doImport()
        {
            // The WinForms dialog is disposed by the using block whether or not a file is chosen.
            using (System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog())
            {
                dialog.InitialDirectory = FilePath;
                dialog.Filter = FileFilter;
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The whole file is read back as one list of objects, the same shape doExport
                    // writes.
                    List<object> rows = serHelper.DeSerialize<List<object>>(dialog.FileName);

                    // The list is cleared before the null check, so a file that deserializes to
                    // null leaves the grid empty and no download starts.
                    _dataList.Clear();

                    if (rows != null)
                    {
                        _dataList.AddRange(rows);
                    }

                    // Only a chosen file is downloaded; a cancelled dialog sends nothing. A
                    // download starts only when at least one row is present.
                    if (_dataList.Count > 0)
                    {
                        // QueueUserWorkItem with only a callback passes null as the state
                        // argument, so doDownloadData receives null and must read the rows from
                        // _dataList.
                        ThreadPool.QueueUserWorkItem(doDownloadData);
                    }
                }
            }

        }
        /// <summary>
        /// 导出当前查询结果
        /// </summary>
        public RelayCommand ExportCommand
        {
            get
            {
                if (_exportCommand == null)
                {
                    _exportCommand = new RelayCommand(doExport);
                }
                return _exportCommand;
            }
        }
        /// <summary>
        /// 导出命令
        /// </summary>
        protected virtual void doExport()
        {
            // With no rows the method returns before any dialog is shown, so an empty grid is
            // never written to a file.
            if (_dataList.Count <= 0)
            {
                return;
            }
            using (System.Windows.Forms.SaveFileDialog dialog = new System.Windows.Forms.SaveFileDialog())
            {
                dialog.InitialDirectory = FilePath;
                // The suggested name is the grid title, an underscore and today's date as
                // year_month_day with zero-padded month and day; the extension comes from
                // FileFilter.
                dialog.FileName = string.Format("{0}_{1}",this.DataGridTittle, DateTime.Now.ToString("yyyy_MM_dd"));
                dialog.Filter = FileFilter;
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                   
                    // Serialize reports success as a bool, and the user gets a message either way.
                    if (serHelper.Serialize(dialog.FileName, this._dataList))
                    {
                        UserMessageBox.Info("操作成功", "系统信息");
                    }
                    else
                    {
                        UserMessageBox.Error("操作失败", "错误");
                    }
                }
            }
            

        }
        protected readonly string ExecutePath=ApplicationFilePath.excutePath;

        /// <summary>
        /// Points to the user's Personal (Documents) folder; subclasses may override it.
        /// </summary>
        protected virtual string DefaultFilePath { get { return Environment.GetFolderPath(System.Environment.SpecialFolder.Personal); } }
        /// <summary>
        /// 从门禁机下载数据函数
        /// </summary>
       /// <param name="obj"></param>
        protected abstract void doDownloadData(object obj);
        /// <summary>
        /// 从门禁机下载数据
        /// </summary>
        public RelayCommand DownloadCommand
        {
            get
            {
                if (_downloadCommand == null)
                {
                    _downloadCommand = new RelayCommand(doDownload);
                }
                return _downloadCommand;
            }
        }
        /// <summary>
        /// 下载命令
        /// </summary>
        protected void doDownload()
        {
            // Same guard as after an import: with an empty list nothing is queued and no feedback
            // is shown.
            if (_dataList.Count >0)
            {
                ThreadPool.QueueUserWorkItem(doDownloadData);
            }
            
        }
        /// <summary>
        /// One instance serves both import and export, so both read and write the same file format.
        /// </summary>
        protected SysaniaCommon.Serializ.SerializObject serHelper = new SysaniaCommon.Serializ.SerializObject();

        #region waiting
        /// <summary>
        /// Shows the waiting.
        /// </summary>
        protected void showWaiting(int count)
        {
            // The count is passed to the WaitingViewModel window opened on the UI thread.
            this.InvokeOnUIDispatcher(() => doShowWindow<WaitingViewModel>(count));
        }
        protected void closeWaiting()
        {
            // A false-valued notification is sent through the default Messenger on the UI thread;
            // it carries no reference to the window opened by showWaiting.
            this.InvokeOnUIDispatcher(() => Messenger.Default.Send<NotificationMessage<bool>>(new NotificationMessage<bool>(false, "")));
        }

        /// <summary>
        /// These delegate types let showConfirm and showError be passed, together with their
        /// message argument, to InvokeWaitOnUIDispatcher.
        /// </summary>
        private delegate object confirmDelegate(string msg);
        private delegate void errorDelegate(string msg);
        private object showConfirm(string msg)
        {
            return Module.Message.UserMessageBox.Confirm(msg, "系统信息");
        }
        private void showError(string msg)
        {
            Module.Message.UserMessageBox.Error(msg, "错误");
        }

        /// <summary>
        /// Confirms the info.
        /// </summary>
        /// <param name="info">The info.</param>
        /// <returns></returns>
        protected bool confirmInfo(string info)
        {
            // The object returned through the dispatcher is unboxed to bool, so the cast throws
            // unless Confirm produces a bool.
            return (bool)this.InvokeWaitOnUIDispatcher(new confirmDelegate(showConfirm), info);
        }
        /// <summary>
        /// Shows the error MSG.
        /// </summary>
        /// <param name="info">The info.</param>
        protected void showErrorMsg(string info)
        {
            // Meant for calls from worker threads such as doDownloadData; the error box itself is
            // shown on the UI thread.
            this.InvokeWaitOnUIDispatcher(new errorDelegate(showError), info);
        }

        #endregion

    }
}
