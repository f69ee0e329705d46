using System.Windows;
using System.Windows.Controls;

using ZalteTia.Common;
using ZalteTia.ViewModel;

namespace ZalteTia.Views
{
    /// <summary>
    /// 修改管理员密码与串口 - 窗体
    /// </summary>
    public partial class ChangeAdminPassword : Window, IWindow
    {
        public ChangeAdminPassword()
        {
            this.InitializeComponent();
        }

        #region 密码
        // PasswordBox.Password is no dependency property, so the boxes hand their text to the
        // view model here.
        private void oldPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((ChangeAdminPasswordViewModel)this.DataContext).ChangeOldPasswordCommand.Execute(((PasswordBox)sender).Password);
        }

        private void password1_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((WindowViewModelBase)this.DataContext).password1 = ((PasswordBox)sender).Password;
        }

        private void password2_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((WindowViewModelBase)this.DataContext).password2 = ((PasswordBox)sender).Password;
        }
        #endregion
    }
}
