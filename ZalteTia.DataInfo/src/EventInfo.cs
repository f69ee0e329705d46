/*
 * Holds one decoded access-control event and parses the base record layout. The event ID is at
 * bytes 0–1, the card ID starts at byte 4, the time at byte 8, the result is at byte 14 and a
 * door/event code is at byte 15. The card holder is looked up in the shared employee cache, and
 * derived properties turn the raw fields into display text. Subclasses override parseEvent and
 * ResultString for other layouts.
 */
using SysaniaCommon;
using System;

namespace ZalteTia.DataInfo
{
    public class EventInfo : InfoBase
    {

        protected PrivilegeInfo _cardHolder;

        public virtual void parseEvent(byte[] data)
        {
            if (data != null)
            {
                // Big-endian: bytes 0x01, 0x02 give 258.
                eventID = (ushort)((data[0] << 8) + data[1]);
                CardId = CommonHandler.ByteArrayToUInt(data, 4);
                // Card 0 means no card, so no lookup is made and CardHolder stays null on a fresh
                // instance.
                if (CardId > 0)
                {
                    CacheManagement.Instance.Employees.TryGetValue(CardId, out _cardHolder);
                }
                eventTime = CommonHandler.readDateTime(data, 8);
                result = (CardResult)data[14];
                // A zero code leaves DoorType and EventName null. Otherwise the top three bits
                // select the door and the low five bits select the event. Door 1 uses the
                // single-door event table, and an out-of-range index falls back to a fixed name.
                if (data[15] > 0)
                {
                    int temp = data[15] >> 5;
                    try
                    {
                        DoorType = DoorNames.Names[temp];
                    }
                    catch
                    {
                        DoorType = "未知门";
                    }
                    try
                    {
                        if (temp == 1)
                        {
                            EventName = SingleDoorEventNames.Names[(data[15] & 0x1f)];
                        }
                        else
                        {
                            EventName = EventNames.Names[(data[15] & 0x1f)];
                        }
                        
                    }
                    catch
                    {
                        EventName = "未知事件";
                    }
                }

            }
        }

        public string DoorType
        {
            get;
            protected set;
        }


        public UInt32 CardId { get; set; }

        public string CardIDString
        {
            get
            {
                if (CardId > 0)
                {
                    return CardId.ToString();
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        public DateTime eventTime { get; set; }

        public CardResult result { get; set; }

        public virtual string ResultString
        {
            get
            {
                return SysaniaCommon.EnumToString.GetName(result);
            }
        }

        public string EventName
        {
            get;
            protected set;
        }

        public UInt16 eventID { get; set; }


        public PrivilegeInfo CardHolder
        {
            get
            {
                return _cardHolder;
            }
        }
    }

    public class EventNames
    {
        /// <summary>
        /// The table is indexed by the event code's low five bits and has 17 entries. Codes 17–31
        /// raise an index error that the parsers catch, and code 0 yields the empty entry.
        /// </summary>
        public static readonly string[] Names = new string[] { "", "开门", "开锁", "上锁", "关门",
            "开锁故障",
            "上锁故障",
            "紧急开",
            "紧急关",
            "开门超时",
            "紧急开按键按下",
            "紧急关按键按下",
            "复位按键按下",
            "外(A)门开按键按下",
            "内(B)门开按键按下",
            "C门开按键按下",
            "D门开按键按下" };
    }
}
