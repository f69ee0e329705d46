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
