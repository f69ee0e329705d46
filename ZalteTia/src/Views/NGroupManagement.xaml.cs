/*
 * Window whose markup is loaded on construction and whose IWindow members are explicit
 * implementations that each forward to the inherited Window member, so open, close, activate,
 * modal display and data binding are all reachable through the interface.
 */
using System.Windows;

using ZalteTia.Common;

namespace ZalteTia.Views
{
    /// <summary>
    /// NGroupManagement.xaml 的交互逻辑
    /// </summary>
    public partial class NGroupManagement : Window, IWindow
    {
        public NGroupManagement()
        {
            this.InitializeComponent();
        }

        #region IWindow 成员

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

        /// <summary>
        /// Both accessors use the window's own DataContext, so a value assigned through IWindow
        /// becomes the source for the bindings declared in the markup.
        /// </summary>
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

        #endregion
        }
        }
