/*
 * Maps finger positions to codes 0x1 to 0xA, left hand first, then right hand, with the
 * Description text naming each finger. BindingFinger puts the chosen value into its request name
 * through EnumToString.GetName.
 */
using System.ComponentModel;

namespace ZalteTia.DataInfo;

public enum FingerAssign
{
    [Description("无")]
    None = 0x0,
    [Description("左手大拇指")]
    LThumb1 = 0x1,
    [Description("左手食指")]
    LThumb2 = 0x2,
    [Description("左手中指")]
    LThumb3 = 0x3,
    [Description("左手无名指")]
    LThumb4 = 0x4,
    [Description("左手小拇指")]
    LThumb5 = 0x5,
    [Description("右手大拇指")]
    RThumb1 = 0x6,
    [Description("右手食指")]
    RThumb2 = 0x7,
    [Description("右手中指")]
    RThumb3 = 0x8,
    [Description("右手无名指")]
    RThumb4 = 0x9,
    [Description("右手小拇指")]
    RThumb5 = 0xA,
}
