/*
 * Lists the device's command acknowledgement codes, 0xA0 to 0xAA, each with Description text for
 * display.
 */
using System.ComponentModel;

namespace ZalteTia.DataInfo;

public enum CmdAck
{
    [Description("校验错误")]
    CheckSumError = 0xA0,
    [Description("命令错误")]
    CmdError = 0xA1,
    [Description("命令无效")]
    InvalidCmd = 0xA2,
    [Description("命令执行成功")]
    Success = 0xA3,
    [Description("指纹不存在")]
    NoneFinger = 0xAA,
}
