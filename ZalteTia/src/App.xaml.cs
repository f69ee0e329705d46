using System.Windows;

namespace ZalteTia
{
    /// <summary>
    /// App.xaml 的交互逻辑：StartupUri 打开 MainWindow
    /// </summary>
    public partial class App : Application
    {
    }
}
