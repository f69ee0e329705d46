/*
 * Window that creates its markup-defined controls when constructed and implements IWindow by
 * forwarding show, close, activate, dialog display and the data context to the matching members it
 * inherits from Window.
 */
using System.Windows;

using ZalteTia.Common;

namespace ZalteTia.Views
{
    /// <summary>
    /// PrivilegeGroupEdit.xaml 的交互逻辑
    /// </summary>
    public partial class PrivilegeGroupEdit : Window, IWindow
    {
        /// <summary>
        /// InitializeComponent must run first, because it builds the controls declared in the
        /// markup before the window is shown or bound.
        /// </summary>
        public PrivilegeGroupEdit()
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
