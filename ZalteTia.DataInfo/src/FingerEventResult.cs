using System.ComponentModel;

namespace ZalteTia.DataInfo;

/// <summary>
/// Lists fingerprint verification outcomes with Description display text. It uses the same codes as
/// CardResult: 0x0 to 0x4 for verification results and 0x80 to 0x82 for password results.
/// </summary>
public enum FingerEventResult
{
    [Description("")]
    None = 0x0,
    [Description("验证失败")]
    Failed = 0x1,
    [Description("指纹验证成功")]
    SingleSuccess = 0x2,
    [Description("多人员之一验证成功")]
    Success = 0x3,
    [Description("多人员全部验证成功")]
    AllSuccess = 0x4,
    [Description("密码错误")]
    ErrorPassword = 0x80,
    [Description("个人密码正确")]
    PasswordSuccess = 0x81,
    [Description("公共密码正确")]
    PublicPasswordSuccess = 0x82,
}
