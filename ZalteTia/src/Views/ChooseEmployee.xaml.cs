using System.Windows;

using ZalteTia.Common;

namespace ZalteTia.Views
{
    /// <summary>
    /// 选择人员 - 窗体
    /// </summary>
    public partial class ChooseEmployee : Window, IWindow
    {
        public ChooseEmployee()
        {
            this.InitializeComponent();
        }
    }
}
