/*
 * Reads the combo device's status layout: a 4-byte big-endian event position through
 * ByteArrayToUInt, where 0xffffffff reads as 0, then the overload flag, current position and mode
 * at bytes 4 to 6. The base constructor calls this override, and this constructor calls it again.
 */
using System;

namespace ZalteTia.DataInfo
{
    /// <summary>
    /// 设备的基本信息
    /// </summary>
    [Serializable]
    public class ComboDeviceInfo : DeviceInfo
    {
        public ComboDeviceInfo(byte[] data)
            : base(data)
        {
            this.parseData(data);
        }
        /// <summary>
        /// 解析数据
        /// </summary>
        protected override void parseData(byte[] data)
        {
            this.eventPosition = (int)CommonHandler.ByteArrayToUInt(data,0);
            this.OverLoadFlag = data[4] == 1;
            this.priCurrentPosition = data[5];
            this.Mode = (DeviceMode)data[6];
        }
    }
}
