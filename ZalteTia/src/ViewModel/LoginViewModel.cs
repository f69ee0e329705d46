using System;
using GalaSoft.MvvmLight.Command;
using ZalteTia.Common;
using ZalteTia.Views;
using ZalteTia.DataInfo;
using ZalteTia.Module.Message;

namespace ZalteTia.ViewModel
{
    /// <summary>
    /// 登录：管理员密码与串口
    /// </summary>
    public class LoginViewModel : ChildWindowViewModelBase<Login>
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public LoginViewModel()
            : base("登录")
        {
        }

        /// <summary>
        /// 登录成功
        /// </summary>
        public bool IsLogin { get; private set; }

        /// <summary>
        /// As in ChangeAdminPasswordViewModel: the port is stored on the shared ComManagement
        /// instance, which also saves it as the default port.
        /// </summary>
        public string SelectComPort
        {
            get { return ComManagement.Instance.CurrentPort; }
            set
            {
                ComManagement.Instance.CurrentPort = value;
                RaisePropertyChanged("SelectComPort");
            }
        }
        public string[] ComList
        {
            get { return ComManagement.Instance.SerPortList; }
        }

        #region 命令
        private RelayCommand _loginCommand;

        public RelayCommand LoginCommand
        {
            get
            {
                if (_loginCommand == null)
                {
                    _loginCommand = new RelayCommand(doLogin);
                }
                return _loginCommand;
            }
        }

        /// <summary>
        /// The device checks the admin password; its answer also sets ServerType.deviceType. A
        /// refused login leaves the dialog open.
        /// </summary>
        private void doLogin()
        {
            if (ComManagement.Instance.sendLogin(password1))
            {
                IsLogin = true;
                Close();
                return;
            }
            UserMessageBox.Error("登录失败，请检查管理员密码和串口", "错误");
        }
        #endregion

        /// <summary>
        /// Closing the dialog without a login ends the program; the callers (doLoading, reConnect)
        /// go on as soon as the dialog returns.
        /// </summary>
        public override void Close()
        {
            if (!IsLogin)
            {
                Environment.Exit(0);
            }
            base.Close();
        }
    }
}
