using System.Windows;

using ZalteTia.Common;

namespace ZalteTia.Views
{
    /// <summary>
    /// 设置N+1开门 - 窗体
    /// </summary>
    public partial class NCardEdit : Window, IWindow
    {
        public NCardEdit()
        {
            this.InitializeComponent();
        }
    }
}
