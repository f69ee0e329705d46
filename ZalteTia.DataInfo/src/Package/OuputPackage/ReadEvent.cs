/*
 * Requests one event by a 16-bit ID sent big-endian in two bytes. A 0x80 reply is accepted only
 * when it is 18 bytes, echoes the ID in bytes 0-1 and has 0xA1 in byte 2. It is then parsed as a
 * FingerEventInfo on fingerprint devices and as a base EventInfo otherwise.
 */
using System;

namespace ZalteTia.DataInfo.Package.OuputPackage
{
    public class ReadEvent : OutputPackageBase
    {
        /// <summary>
        /// 向集线器请求事件编号为ID的事件 0表示最新的
        /// </summary>
        /// <param name="eventId"></param>
        public ReadEvent(UInt16 eventId)
        {
            PackageType = 0x01;
            EventId = eventId;
            PackageData = new byte[2];
            PackageData[1] = (byte)(eventId & 0XFF);
            // Example: ID 300 (0x012C) goes out as 0x01, 0x2C.
            PackageData[0] = (byte)(eventId >> 8);
        }
        /// <summary>
        /// 表示这次读取是从哪个事件开始的
        /// </summary>
       public UInt16 EventId { get; private set; }
        protected override void doHandleResult(byte dataType, byte[] data)
        {
            if (dataType == 0x80 && data != null && data.Length == 18 
                &&((data[0]<<8)+data[1])==EventId 
                && data[2]==0xa1)
            {
                EventInfo   eventInfo = null;
                if (ServerType.deviceType==DeviceType .FINGER )
                {
                    eventInfo = new FingerEventInfo();
                }
                else
                {
                    eventInfo = new EventInfo();
                }
                 eventInfo.parseEvent(data);
                resultData =eventInfo ;
            }
        }
        public override string RequestName
        {
            get
            {
                return "读取事件:"+EventId;
            }
        }
    }
}
