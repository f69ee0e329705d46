using System.Windows;
using System.Windows.Controls;

using ZalteTia.Common;

namespace ZalteTia.Views
{
    /// <summary>
    /// 人员编辑 - 窗体
    /// </summary>
    public partial class EmployeeEdit : Window, IWindow
    {
        public EmployeeEdit()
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

        private void password2_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((WindowViewModelBase)this.DataContext).password2 = ((PasswordBox)sender).Password;
        }
        #endregion
    }
}
