/*
 * Changes the administrator password over the link held by the shared ComManagement instance, and
 * also exposes that instance's current port and port list. ChangeOldPasswordCommand only stores
 * the old password typed by the user. ChangeSettingCommand then checks the registered password
 * validators and rejects an empty new password. It next asks the device whether the stored old
 * password is valid, and only then sends the new one, closing the window when the device
 * acknowledges success.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using ZalteTia.Common;
using ZalteTia.Views;
using ZalteTia.DataInfo;
using System.Windows.Controls;
using ZalteTia.Module.Message;
using SysaniaCommon;

namespace ZalteTia.ViewModel
{
    /// <summary>
    /// ChangeAdminPassword
    /// </summary>
    public class ChangeAdminPasswordViewModel : ChildWindowViewModelBase<ChangeAdminPassword>
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public ChangeAdminPasswordViewModel()
            : base("设置")
        {
            // Both checks are registered once per instance in the constructor, before any command
            // can run, so changeSetting can rely on hasError and Error.
            checkList.Add("pw", checkPassword);
            checkList.Add("pw2", checkPassword2);
        }
        /// <summary>
        /// The getter and setter go straight to the ComManagement singleton, so a port chosen here
        /// is not kept by this view model but replaces the one every other user of that instance
        /// sees.
        /// </summary>
        public string SelectComPort {
            get { return ComManagement.Instance.CurrentPort; }
            set {
                ComManagement.Instance.CurrentPort = value;
                RaisePropertyChanged("SelectComPort");
            }
        }
        public string[] ComList {
            get { return ComManagement.Instance.SerPortList; }
        }
        #region 命令
        private RelayCommand<string> _changeoldCommand;

        public RelayCommand<string> ChangeOldPasswordCommand
        {
            get
            {
                if (_changeoldCommand == null)
                {
                    _changeoldCommand = new RelayCommand<string>(changeOldPsw);
                }
                return _changeoldCommand;
            }
        }
        private string oldPsw;

        /// <summary>
        /// Nothing is checked here; the value stays null until this command runs and is first
        /// tested by the device inside changeSetting.
        /// </summary>
        private void changeOldPsw(string old)
        {
            this.oldPsw = old;

        }


        private RelayCommand _changeSettingCommand;

        public RelayCommand ChangeSettingCommand
        {
            get
            {
                if (_changeSettingCommand == null)
                {
                    _changeSettingCommand = new RelayCommand(changeSetting);
                }
                return _changeSettingCommand;
            }
        }

        /// <summary>
        /// Each failed step shows an error and returns, so WriteAdminPassword is sent only after
        /// local validation passes, the new password is non-empty and ValidAdminPassword returns
        /// true.
        /// </summary>
        private void changeSetting()
        {
            if (hasError)
            {
                UserMessageBox.Error(Error, "错误");
                return;
            }
            if (string.IsNullOrEmpty(password1))
            {
                UserMessageBox.Error("管理员密码不能为空", "错误");
                return;
            }
            // If ChangeOldPasswordCommand never ran, oldPsw is still null and is passed to
            // ValidAdminPassword as is.
            if (ComManagement.Instance.SendRequest<bool>(new DataInfo.Package.OuputPackage.ValidAdminPassword(oldPsw)) == false)
            {
                UserMessageBox.Error("旧密码不正确", "错误");
                return;
            }
            DataInfo.CmdAck result = ComManagement.Instance.SendRequest<DataInfo.CmdAck>(new DataInfo.Package.OuputPackage.WriteAdminPassword(password1));
            if (result == DataInfo.CmdAck.Success)
            {
                Close();
            }
            else
            {
                // Any acknowledgement other than Success keeps the window open and shows the enum
                // name of that acknowledgement.
                UserMessageBox.Error(EnumToString.GetName(result), "错误");
            }
            return;
        }
        #endregion
        private string  checkIP()
        {
            return "IP地址不合法";
        }

    }
}
