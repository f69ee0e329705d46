/*
 * Grid view model for use inside a dialog. TWindow has no new() constraint, so Activator needs a
 * public parameterless constructor at run time.
 */
using System;

namespace ZalteTia.Common
{
    /// <summary>
    /// 对话框（TWindow）中的表格的视图模型基类，表格部分与主窗体共用 DataGridViewModelBase
    /// </summary>
    public abstract class DataGridWindowViewModelBase<TWindow> : DataGridViewModelBase
        where TWindow : IWindow
    {
        protected DataGridWindowViewModelBase(string title)
            : base(title)
        {
        }

        internal override IWindow createWindow()
        {
            return (IWindow)Activator.CreateInstance(typeof(TWindow));
        }
    }
}
