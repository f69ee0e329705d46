/*
 * Window operations that view models call on the result of createWindow: show, show modal,
 * activate, close, and set DataContext.
 */
using System;

namespace ZalteTia.Common
{
    /// <summary>
    /// 视图模型所控制的窗体。System.Windows.Window 自身的公共成员就满足这个接口。
    /// </summary>
    public interface IWindow
    {
        void Show();

        void Close();

        bool Activate();

        object DataContext { get; set; }

        Nullable<bool> ShowDialog();
    }
}
