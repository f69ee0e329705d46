using System.Windows;

using ZalteTia.Common;

namespace ZalteTia.Views
{
    /// <summary>
    /// 任意组合编辑 - 窗体
    /// </summary>
    public partial class NGroupEdit : Window, IWindow
    {
        public NGroupEdit()
        {
            this.InitializeComponent();
        }
    }
}
