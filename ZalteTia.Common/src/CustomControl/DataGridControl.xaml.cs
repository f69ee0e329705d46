/*
 * Code-behind of the grid control: when it loads, it runs the LoadedCommand of its view model.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZalteTia.Common.CustomControl
{
    /// <summary>
    /// 表格界面：工具栏、工具区、表格、分页。DataContext 为 DataGridViewModelBase。
    /// </summary>
    public partial class DataGridControl : UserControl
    {
        public DataGridControl()
        {
            InitializeComponent();
            Loaded += dataGridControl_Loaded;
        }

        /// <summary>
        /// 窗体加载完成后执行视图模型的 LoadedCommand（主窗体登录、自动刷新）
        /// </summary>
        private void dataGridControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Any other DataContext, or none, is ignored. Repeated Loaded events are filtered
            // inside LoadedCommand.
            DataGridViewModelBase viewModel = DataContext as DataGridViewModelBase;
            if (viewModel != null)
            {
                viewModel.LoadedCommand.Execute(null);
            }
        }
    }
}
