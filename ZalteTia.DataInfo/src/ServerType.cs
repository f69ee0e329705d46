/*
 * Process-wide device type, held in one static field.
 */
using System;

namespace ZalteTia.DataInfo
{
    [Serializable]
    public class ServerType
    {
        public static DeviceType deviceType;
    }
}
