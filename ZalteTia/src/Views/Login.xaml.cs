using System.Windows;
using System.Windows.Controls;

using ZalteTia.Common;

namespace ZalteTia.Views
{
    /// <summary>
    /// 登录 - 窗体
    /// </summary>
    public partial class Login : Window, IWindow
    {
        public Login()
        {
            this.InitializeComponent();
        }

        #region 密码
        // PasswordBox.Password is no dependency property, so the boxes hand their text to the
        // view model here.
        private void password1_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((WindowViewModelBase)this.DataContext).password1 = ((PasswordBox)sender).Password;
        }
        #endregion
    }
}
