/*
 * Dialog window used as the view type of ShowMessageViewModel; each IWindow member simply calls
 * the WPF Window member of the same name.
 */
using ZalteTia.Common;
using System;
using System.Windows;

namespace ZalteTia.Module.Message.Views {
    /// <summary>
    /// ShowMessage.xaml 的交互逻辑
    /// </summary>
    public partial class ShowMessage : Window, IWindow {
        public ShowMessage() {
            InitializeComponent();
        }

        void IWindow.Show() {
            this.Show();
        }


        void IWindow.Close() {
            this.Close();
        }

        bool IWindow.Activate() {
            return this.Activate();
        }

        object IWindow.DataContext {
            get {
                return this.DataContext;
            }

            set {
                this.DataContext = value;
            }
        }

        /// <summary>
        /// The nullable result comes from Window.ShowDialog, which blocks until the window closes.
        /// </summary>
        Nullable<bool> IWindow.ShowDialog() {
            return this.ShowDialog();
        }
    }
}
