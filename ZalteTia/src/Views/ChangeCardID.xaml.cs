/*
 * Window that loads its markup when constructed and forwards each IWindow member to the matching
 * Window member, so code holding only an IWindow can show, activate, close or bind it.
 */
using System.Windows;

using ZalteTia.Common;

namespace ZalteTia.Views
{
    /// <summary>
    /// 修改卡号 - 窗体
    /// </summary>
    public partial class ChangeCardID : Window, IWindow
    {
        public ChangeCardID()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Because this member is an explicit interface implementation, this.Show() inside it binds
        /// to the public Window method rather than calling itself again.
        /// </summary>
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
