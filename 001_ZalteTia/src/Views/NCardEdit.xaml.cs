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

        void IWindow.Show()
        {
            this.Show();
        }

        void IWindow.Close()
        {
            this.Close();
        }

        bool IWindow.Activate()
        {
            return this.Activate();
        }

        object IWindow.DataContext
        {
            get
            {
                return this.DataContext;
            }
            set
            {
                this.DataContext = value;
            }
        }

        bool? IWindow.ShowDialog()
        {
            return this.ShowDialog();
        }
    }
}
