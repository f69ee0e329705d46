using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace ZalteTia.Common
{
    /// <summary>
    /// 窗体视图模型的基类：标题、输入校验、打开子窗体、关闭自己的窗体、切换到UI线程执行。
    /// </summary>
    public abstract class WindowViewModelBase : ViewModelBase, IDataErrorInfo
    {
        private readonly string title;
        private IWindow window;
        private bool closeAccepted;
        private bool windowClosing;
        private string _password1;
        private string _password2;
        private RelayCommand _closeCommand;

        /// <summary>
        /// 校验列表：名称 -> 返回错误信息的函数，没有错误时返回空字符串
        /// </summary>
        protected Dictionary<string, Func<string>> checkList = new Dictionary<string, Func<string>>();

        protected WindowViewModelBase()
            : this(string.Empty)
        {
        }

        protected WindowViewModelBase(string title)
        {
            this.title = title;
        }

        /// <summary>
        /// 窗体标题
        /// </summary>
        public virtual string Title
        {
            get { return title; }
        }

        /// <summary>
        /// 是否修改了数据，打开者在窗体关闭后读取它决定是否刷新
        /// </summary>
        public bool MakeChange { get; protected set; }

        #region 校验

        /// <summary>
        /// 校验列表中任一项返回了错误信息
        /// </summary>
        public bool hasError
        {
            // Every check runs, even after one has already failed. Only a non-null, non-empty
            // string counts as an error.
            get { return checkList.Values.Any(check => !string.IsNullOrEmpty(check())); }
        }

        /// <summary>
        /// 第一条错误信息，没有错误时为空字符串
        /// </summary>
        public string Error
        {
            get
            {
                // Dictionary enumeration order is not a defined order, so when several checks fail
                // it is not fixed which message comes first.
                foreach (var check in checkList.Values)
                {
                    string error = check();
                    if (!string.IsNullOrEmpty(error))
                    {
                        return error;
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// 绑定校验：checkList 中同名的一项的错误信息
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                Func<string> check;
                if (checkList.TryGetValue(columnName, out check))
                {
                    // A check that returns null is shown as no error, the same way hasError treats
                    // it.
                    return check() ?? string.Empty;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// 密码
        /// </summary>
        public string password1
        {
            get { return _password1; }
            set
            {
                _password1 = value;
                RaisePropertyChanged("password1");
            }
        }

        /// <summary>
        /// 确认密码
        /// </summary>
        public string password2
        {
            get { return _password2; }
            set
            {
                _password2 = value;
                RaisePropertyChanged("password2");
            }
        }

        /// <summary>
        /// 密码按两位一字节打包成4字节（CommonHandler.passwordTobyteArray），所以只能是8位以内的数字，可以为空
        /// </summary>
        protected string checkPassword()
        {
            // Null or empty passes. "12345678" passes, while "123456789" and "12a4" fail. Only
            // ASCII '0' to '9' count as digits.
            if (!string.IsNullOrEmpty(password1)
                && (password1.Length > 8 || password1.Any(c => c < '0' || c > '9')))
            {
                return "密码只能是8位以内的数字";
            }
            return string.Empty;
        }

        /// <summary>
        /// 两次输入的密码必须一致
        /// </summary>
        protected string checkPassword2()
        {
            // Null and empty compare equal, so a box that was never set matches one that was
            // cleared.
            if ((password1 ?? string.Empty) != (password2 ?? string.Empty))
            {
                return "两次输入的密码不一致";
            }
            return string.Empty;
        }

        #endregion

        #region 窗体

        /// <summary>
        /// 生成本视图模型的窗体
        /// </summary>
        internal abstract IWindow createWindow();

        /// <summary>
        /// 生成本视图模型的窗体并模态显示，窗体关闭后返回
        /// </summary>
        public bool? showDialog()
        {
            // window is set before ShowDialog, so a Close() made while the dialog is up reaches
            // it. This call blocks until the window closes.
            attachWindow(createWindow());
            return window.ShowDialog();
        }

        /// <summary>
        /// 以 args 为构造参数生成视图模型 T，模态显示它的窗体，窗体关闭后返回 T
        /// </summary>
        protected T doShowDialog<T>(params object[] args) where T : WindowViewModelBase
        {
            // The constructor is chosen from args at run time, so args that match no constructor
            // of T throw MissingMethodException.
            T viewModel = (T)Activator.CreateInstance(typeof(T), args);
            viewModel.showDialog();
            return viewModel;
        }

        /// <summary>
        /// 以 args 为构造参数生成视图模型 T，显示它的窗体后立即返回 T（不等待关闭）
        /// </summary>
        protected T doShowWindow<T>(params object[] args) where T : WindowViewModelBase
        {
            T viewModel = (T)Activator.CreateInstance(typeof(T), args);
            viewModel.attachWindow(viewModel.createWindow());
            // Show returns at once, so the caller gets T while its window is still open.
            viewModel.window.Show();
            return viewModel;
        }

        private void attachWindow(IWindow newWindow)
        {
            window = newWindow;
            window.DataContext = this;
            Window wpfWindow = window as Window;
            if (wpfWindow != null)
            {
                // 当前活动的窗体作为所有者，子窗体总在它上面
                Window owner = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive);
                // WPF throws when a window is made its own owner, so that case is skipped.
                if (owner != null && owner != wpfWindow)
                {
                    wpfWindow.Owner = owner;
                }
                // Only WPF windows get these handlers. For any other IWindow, closing does not go
                // through Close() and does not clear window.
                wpfWindow.Closing += window_Closing;
                wpfWindow.Closed += window_Closed;
            }
        }

        /// <summary>
        /// 关闭本视图模型的窗体。派生类可先做清理；不调用 base.Close() 则窗体保持打开。
        /// </summary>
        public virtual void Close()
        {
            // This is set before window.Close() so that window_Closing sees the close as accepted
            // and lets it go through.
            closeAccepted = true;
            // 窗体自己正在关闭时（标题栏关闭按钮）不能再调用 Close，由 window_Closing 放行
            if (window != null && !windowClosing)
            {
                window.Close();
            }
        }

        /// <summary>
        /// 标题栏关闭按钮等其他方式关闭窗体时，同样经过视图模型的 Close()
        /// </summary>
        private void window_Closing(object sender, CancelEventArgs e)
        {
            // A close started by Close() is already accepted, so it must not run Close() a second
            // time.
            if (closeAccepted)
            {
                return;
            }
            windowClosing = true;
            Close();
            windowClosing = false;
            // If an override of Close() did not call base.Close(), closeAccepted is still false
            // here and the close is cancelled.
            e.Cancel = !closeAccepted;
        }

        private void window_Closed(object sender, EventArgs e)
        {
            // Cleared so that later Close() calls do nothing once the window has gone.
            window = null;
        }

        /// <summary>
        /// 关闭窗体的命令（取消按钮）
        /// </summary>
        public RelayCommand CloseCommand
        {
            // Created once, so every binding gets the same command instance.
            get { return _closeCommand ?? (_closeCommand = new RelayCommand(Close)); }
        }

        #endregion

        #region UI线程

        /// <summary>
        /// 在UI线程上执行，不等待
        /// </summary>
        protected void InvokeOnUIDispatcher(Action action)
        {
            Application.Current.Dispatcher.BeginInvoke(action);
        }

        /// <summary>
        /// 在UI线程上执行并等待，返回委托的返回值（无返回值时为 null）。
        /// 与 InvokeOnUIDispatcher 同一优先级，先排队的（如关闭等待窗体）先执行。
        /// </summary>
        protected object InvokeWaitOnUIDispatcher(Delegate method, params object[] args)
        {
            return Application.Current.Dispatcher.Invoke(method, DispatcherPriority.Normal, args);
        }

        /// <summary>
        /// 加载 XAML 资源，如 "/ZalteTia;Component/Views/PriDataTemplate.xaml"（根元素为 T）
        /// </summary>
        protected T generateDataTemplate<T>(string packUri)
        {
            // The URI is relative. A root element that is not T throws InvalidCastException.
            return (T)Application.LoadComponent(new Uri(packUri, UriKind.Relative));
        }

        #endregion
    }
}
