using System.Windows;

using ZalteTia.Common;

namespace ZalteTia.Views
{
    /// <summary>
    /// 人员管理 - 窗体
    /// </summary>
    public partial class EmployeeManagement : Window, IWindow
    {
        public EmployeeManagement()
        {
            this.InitializeComponent();
        }
    }
}
