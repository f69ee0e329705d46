namespace ZalteTia.Module.Message.Dialog {
    /// <summary>
    /// 消息框的类型：Warning 显示“是/否”，Waiting 不显示按钮（由代码关闭），其余显示“确定”。
    /// </summary>
    public enum UserMessageType {
        Info,
        Error,
        Warning,
        Waiting
    }
}
