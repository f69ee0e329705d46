using System.Windows;

using ZalteTia.Common;

namespace ZalteTia.Views
{
    /// <summary>
    /// 设置组合模式 - 窗体
    /// </summary>
    public partial class ChangeComboMode : Window, IWindow
    {
        public ChangeComboMode()
        {
            this.InitializeComponent();
        }
    }
}
