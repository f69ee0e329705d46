using System.Windows;

using ZalteTia.Common;

namespace ZalteTia.Views
{
    /// <summary>
    /// 时段组编辑 - 窗体
    /// </summary>
    public partial class EditTimeGroup : Window, IWindow
    {
        public EditTimeGroup()
        {
            this.InitializeComponent();
        }
    }
}
