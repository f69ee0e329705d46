/*
 * View model base for a dialog: createWindow builds a new TWindow through the parameterless
 * constructor that the new() constraint requires.
 */
namespace ZalteTia.Common
{
    /// <summary>
    /// 对话框（TWindow）的视图模型基类
    /// </summary>
    public abstract class ChildWindowViewModelBase<TWindow> : WindowViewModelBase
        where TWindow : IWindow, new()
    {
        protected ChildWindowViewModelBase()
        {
        }

        protected ChildWindowViewModelBase(string title)
            : base(title)
        {
        }

        internal override IWindow createWindow()
        {
            return new TWindow();
        }
    }
}
