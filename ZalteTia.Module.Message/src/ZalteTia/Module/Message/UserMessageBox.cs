using ZalteTia.Module.Message.Dialog;
using ZalteTia.Module.Message.ViewModels;

namespace ZalteTia.Module.Message {
    /// <summary>
    /// 模态消息框（ShowMessage 窗体），须在UI线程上调用。
    /// </summary>
    public static class UserMessageBox {
        /// <summary>
        /// This is a WPF pack URI into the Images folder of this assembly. Each icon name passed to
        /// show must exist there as a Resource.
        /// </summary>
        private const string IconFolder = "pack://application:,,,/ZalteTia.Module.Message;component/src/ZalteTia/Module/Message/Images/";

        /// <summary>
        /// 询问，只有按“是”时返回 true
        /// </summary>
        public static bool Confirm(string text, string caption) {
            return show(text, caption, "warning.png", UserMessageType.Warning).bSelectedYes;
        }

        public static void Info(string text, string caption) {
            show(text, caption, "info.png", UserMessageType.Info);
        }

        public static void Error(string text, string caption) {
            show(text, caption, "error.png", UserMessageType.Error);
        }

        private static ShowMessageViewModel show(string text, string caption, string icon, UserMessageType type) {
            ShowMessageViewModel viewModel = new ShowMessageViewModel(text, caption, IconFolder + icon, type);
            viewModel.showDialog();
            // The view model is returned after showDialog so that Confirm can read the choice from
            // it.
            return viewModel;
        }
    }
}
