/*
 * Requests a batch of events starting at a 32-bit event ID, with the batch size in byte 4. A
 * 132-byte 0x80 reply must echo the start ID in its first four bytes. The remaining 128 bytes hold
 * up to eight 16-byte records, and each record starting with 0xA1 is parsed as a ComboEventInfo.
 * The result is always a list, and it is empty when the reply does not match.
 */
using System;
using System.Collections.Generic;

namespace ZalteTia.DataInfo.Package.OuputPackage
{
    public class ReadComboEvent : OutputPackageBase
    {
        public ReadComboEvent(int eventId, int count)
        {
            PackageType = 0x01;
            this.EventId = eventId;
            PackageData = new byte[5];
            // Big-endian: eventId 0x00012345 goes out as 00 01 23 45.
            PackageData[3] = (byte)(eventId & 0XFF);
            PackageData[2] = (byte)(eventId >> 8);
            PackageData[1] = (byte)(eventId >> 16);
            PackageData[0] = (byte)(eventId >> 24);
            // Only the low byte of count is sent.
            PackageData[4] = (byte)count;
            this.count = count;
        }
        /// <summary>
        /// 表示这次读取是从哪个事件开始的
        /// </summary>
       public int EventId { get; private set; }
        /// <summary>
        /// 表示从开始事件之后的多少条数据
        /// </summary>
       public int count { get; private set; }
        protected override void doHandleResult(byte dataType, byte[] data)
        {
            List<EventInfo > eventInfoList = new List<EventInfo>();
            if (dataType == 0x80 && data != null && data.Length == 132 && (int)CommonHandler.ByteArrayToUInt(data, 0) == EventId)
            {
                // count must not exceed 8, since 4 + 8 * 16 fills the 132 bytes. A larger count
                // makes Array.Copy throw.
                for (int i = 0; i < count; i++)
                {
                    byte [] dataList = new byte[16];
                    Array.Copy(data, 4 + i * 16, dataList, 0, 16);
                    if (dataList[0] == 0xa1)
                    {
                        ComboEventInfo eventInfo = new ComboEventInfo();
                        eventInfo.parseEvent(dataList);
                        eventInfoList.Add(eventInfo);
                    }
                }
            }
            resultData = eventInfoList;
        }
        public override string RequestName
        {
            get
            {
                return string.Format("读取事件:{0},条数{1}",EventId,count);
            }
        }
    }
}
