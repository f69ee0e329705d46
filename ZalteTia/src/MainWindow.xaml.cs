/*
 * Creates the window, gives it a new MainViewModel as DataContext, and registers it as the
 * application's main window. Explicit IWindow members forward to the WPF Window methods, so code
 * can drive the window through the interface.
 */
using ZalteTia.Common;
using ZalteTia.ViewModel;
using System.Windows;

namespace ZalteTia
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window,IWindow
    {
        public MainWindow()
        {
            InitializeComponent();
            this.DataContext = new MainViewModel();
            Application.Current.MainWindow = this;
        }
        
        #region IWindow

        void IWindow.Show()
        {
            // Inside an explicit implementation this call binds to Window.Show, not back to
            // IWindow.Show, so it does not recurse.
            Show();
        }

        void IWindow.Close()
        {
            this.Close();
        }

        bool IWindow.Activate()
        {
            return Activate();
        }

        object IWindow.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }

        bool? IWindow.ShowDialog()
        {
            return ShowDialog();
        }
        #endregion

    }
}
