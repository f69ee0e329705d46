/*
 * Changes the public password stored on the device. ChangeOldPasswordCommand stores the old
 * password typed by the user. SavePasswordCommand checks the registered validators and then reads
 * the current public password back from the device. It compares that with the typed value and
 * writes the new password only on a match, closing the window when the device acknowledges
 * success.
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
    /// ChangePublicPassword
    /// </summary>
    public class ChangePublicPasswordViewModel : ChildWindowViewModelBase<ChangePublicPassword>
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public ChangePublicPasswordViewModel()
            : base("更改公共密码")
        {
            // Starting from an empty string means that, if no old password was ever entered, the
            // comparison is made against "" rather than null.
            oldPsw = string.Empty;
            checkList.Add("pw", checkPassword);
            checkList.Add("pw2", checkPassword2);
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

        private void changeOldPsw(string old)
        {
            this.oldPsw = old;

        }


        private RelayCommand _changePSWCommand;

        public RelayCommand SavePasswordCommand
        {
            get
            {
                if (_changePSWCommand == null)
                {
                    _changePSWCommand = new RelayCommand(doChangePassword);
                }
                return _changePSWCommand;
            }
        }

        /// <summary>
        /// The old password is checked locally: the device's stored value is read and compared with
        /// the typed text by exact, case-sensitive string equality.
        /// </summary>
        private void doChangePassword()
        {
            if (hasError)
            {
                UserMessageBox.Error(Error, "错误");
                return;
            }
            if (ComManagement.Instance.SendRequest<string>(new DataInfo.Package.OuputPackage.ReadPublicPassword()) == oldPsw)
            {
                // password1 is sent without a separate emptiness check here, so only the
                // validators registered in the constructor guard it.
                DataInfo.CmdAck result = ComManagement.Instance.SendRequest<DataInfo.CmdAck>(new DataInfo.Package.OuputPackage.WritePublicPassword(this.password1));
                if (result == DataInfo.CmdAck.Success)
                {
                    Close();
                }
                else
                {
                    UserMessageBox.Error(EnumToString.GetName(result), "错误");
                }

                return;
            }

            // Also reached when the read returns null and oldPsw is still the empty string,
            // because null and "" are not equal.
            UserMessageBox.Error("旧密码不正确", "错误");
        }

        #endregion

    }
}
