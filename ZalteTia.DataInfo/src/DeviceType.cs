/*
 * Device kind codes 0xB1 to 0xB3; DeleteAllEvent sets its timeout by checking for COMBO.
 */
namespace ZalteTia.DataInfo;

public enum DeviceType
{
    IC = 0xB1,
    FINGER = 0xB2,
    COMBO = 0xB3,
}
