/*
 * Decodes a device status reply: a big-endian event position from bytes 0 to 1, the overload flag
 * (byte 2 equal to 1), the current position from byte 3 and the mode from byte 4. parseData is
 * virtual and the constructor calls it, so a subclass such as ComboDeviceInfo replaces the layout.
 * DevTime and Version are not parsed here and are set by callers.
 */
using System;

namespace ZalteTia.DataInfo
{
    /// <summary>
    /// 设备的基本信息
    /// </summary>
    public class DeviceInfo : InfoBase
    {
        public DeviceInfo(byte[] data)
            : base(data)
        {
            this.parseData(data);
        }
        /// <summary>  
        /// 解析数据
        /// </summary>
        protected virtual void parseData(byte[] data)
        {
            // For example, bytes {0x01, 0x2c} give 256 + 44 = 300.
            this.eventPosition = (data[0] << 8) + data[1];
            this.OverLoadFlag = data[2] == 1;
            this.priCurrentPosition = data[3];
            this.Mode = (DeviceMode)data[4];
        }

        public bool OverLoadFlag { get; protected set; }
        public int eventPosition { get; protected set; }

        public byte priCurrentPosition { get; protected set; }
        public DeviceMode Mode { get; protected set; }
        
        /// <summary>
        /// 设备时间
        /// </summary>
        public DateTime DevTime { get; set; }

        /// <summary>
        /// 设备版本
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// 状态的文字表述
        /// </summary>
        public string ModeString
        {
            get
            {
                return SysaniaCommon.EnumToString.GetName(this.Mode);
            }
        }
    }
}
