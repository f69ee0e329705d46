/*
 * Decodes a raw event record from a fingerprint device and adds which finger was used. parseEvent
 * reads the event ID from bytes 0-1, the finger slot from byte 3, the card ID from byte 7, the
 * time from byte 8, the result from byte 14 and a door/event code from byte 15. The card holder is
 * looked up in the shared CacheManagement employee cache. The finger is then resolved through that
 * holder's FingerPrivilegeInfo slots. ResultString and FingerName expose the decoded result and
 * finger name.
 */
using System;
using SysaniaCommon ;
namespace ZalteTia.DataInfo
{
    public class FingerEventInfo : EventInfo
    {
        protected FingerEventResult fingerResult;
        public override void parseEvent(byte[] data)
        {

            if (data != null)
            {
                //事件类型
                eventID = (UInt16)((data[0] << 8) + data[1]);
                //卡号
                CardId = data[7];
                // Card 255 skips the cache lookup, so _cardHolder keeps its earlier value.
                if (CardId != 255)
                {
                    if (CardId == 0xd9)
                    {
                        Console.WriteLine("");
                    }
                    CacheManagement.Instance.Employees.TryGetValue(CardId, out _cardHolder);
                }

                if (_cardHolder != null)
                {
                    FingerPrivilegeInfo holder = _cardHolder as FingerPrivilegeInfo;

                    if (holder != null)
                    {
                        // Byte 3 is the finger slot, matched against each Finger's fingerId.
                        finger = holder.getFingerByFingerId(data[3]);

                    }
                }
                else if (CardId != 0)
                {
                    // A nonzero card with no cached holder gets a placeholder holder whose name
                    // says the person was deleted, so displays still have a name.
                    _cardHolder = new FingerPrivilegeInfo();
                    _cardHolder.Name = "该人员已删除";
                }
                // Slot 0 leaves fingerId unset.
                if (data[3] != 0)
                {
                    fingerId = data[3].ToString();
                }
                //事件时间
                eventTime = CommonHandler.readDateTime(data, 8);
                fingerResult = (FingerEventResult)data[14];
                // Byte 15 packs the door type in its top three bits and the event code in its low
                // five bits, and 0 means no door/event data. Example: 0x45 gives door type 2 and
                // event 5.
                if (data[15] > 0)
                {

                    //门类型

                    int doorType = data[15] >> 5;
                    // An index outside DoorNames.Names throws and falls back to the unknown-door
                    // label.
                    try
                    {
                        DoorType = DoorNames.Names[doorType];
                    }
                    catch
                    {

                        DoorType = "未知门";
                    }
                    try
                    {
                        //事件
                        if (doorType == 1)
                        {
                            // Door type 1 has its own event-name table, and every other door type
                            // uses EventNames.
                            EventName = SingleDoorEventNames.Names[data[15] & 0X1F];

                        }
                        else
                        {
                            EventName = EventNames.Names[data[15] & 0X1F];
                        }
                    }
                    catch
                    {
                        EventName = "未知事件";
                    }
                }
            }
        }
        public override string ResultString
        {
            get
            {
                return fingerResult.GetName();
            }
        }
        /// <summary>
        /// 当前使用的指纹信息
        /// </summary>
        public Finger finger { get; protected set; }
        /// <summary>
        /// 表示开门时用的第几个指纹
        /// </summary>
        public string fingerId { get; protected set; }
        public string FingerName
        {
            get
            {
                // Gives an empty string rather than null when no finger was resolved.
                if (finger != null)
                {
                    return finger.name;
                }
                return string.Empty;
            }
        }
    }
}
