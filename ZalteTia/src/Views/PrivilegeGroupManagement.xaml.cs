/*
 * Window that loads its markup in the constructor and satisfies IWindow with explicit members,
 * each passing the call to the matching Window member, so callers using only the interface can
 * open, bind, activate and close it.
 */
using System.Windows;

using ZalteTia.Common;

namespace ZalteTia.Views
{
    /// <summary>
    /// PrivilegeGroupManagement.xaml 的交互逻辑
    /// </summary>
    public partial class PrivilegeGroupManagement : Window, IWindow
    {
        public PrivilegeGroupManagement()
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

        /// <summary>
        /// Returns the result of Window.Activate, which reports whether the window was brought to
        /// the foreground.
        /// </summary>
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

        #endregion
        }
        }
