/*
 * Window that builds its markup in the constructor and hands every IWindow call straight to the
 * inherited Window member of the same name, letting callers drive it without knowing its concrete
 * type.
 */
using System.Windows;

using ZalteTia.Common;

namespace ZalteTia.Views
{
    public partial class MessageWaiting : Window, IWindow
    {
        public MessageWaiting()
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

        /// <summary>
        /// Blocks the caller until the window closes, then returns the window's DialogResult.
        /// </summary>
        bool? IWindow.ShowDialog()
        {
            return this.ShowDialog();
        }
    }
}
