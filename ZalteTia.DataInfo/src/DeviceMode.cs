/*
 * Lists the device operating modes, numbered 0 to 3, each with Description display text.
 */
using System.ComponentModel;

namespace ZalteTia.DataInfo;

public enum DeviceMode
{
    [Description("生产测试")]
    Testing = 0x0,
    [Description("联网型")]
    NetWorking = 0x1,
    [Description("单机多门")]
    Multiple = 0x2,
    [Description("单机单门")]
    Single = 0x3,
}
