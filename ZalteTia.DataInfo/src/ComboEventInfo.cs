/*
 * Decodes a combo-device event record into the fields inherited from the finger event type, finds
 * the card holder in the shared employee cache and names the door and the event from fixed tables.
 * Its layout differs from the base parser: the card ID is 16 bits at bytes 4–5, the time starts at
 * byte 6, the result is at byte 12 and the door/event code is at byte 13.
 */
using SysaniaCommon;
using System;

namespace ZalteTia.DataInfo
{
    public class ComboEventInfo : FingerEventInfo
    {

        private ComboEventResult comboResult;

        public override void parseEvent(byte[] data)
        {
            if (data != null)
            {
                // Big-endian 16-bit card ID; e.g. bytes 0x01, 0x2C give 300.
                CardId = ((UInt32)data[4] << 8) + data[5];
                // When no entry matches, TryGetValue leaves _cardHolder null, and the branch below
                // then fills in a placeholder.
                CacheManagement.Instance.Employees.TryGetValue(CardId, out _cardHolder);
                if (_cardHolder == null)
                {
                    // Card 0x00FF gets a single-card placeholder with one fixed name, and any
                    // other nonzero unknown card gets a placeholder with a different fixed name.
                    // Card 0 keeps a null holder.
                    if (CardId == 0x00ff)
                    {
                        _cardHolder = new FingerPrivilegeInfo
                        {
                            Name = "管理员",
                            SingleCard = true,
                        };
                    }
                    else if (CardId != 0x0000)
                    {
                        _cardHolder = new FingerPrivilegeInfo
                        {
                            Name = "该人员已删除",
                        };
                    }
                }
                eventTime = CommonHandler.readDateTime(data, 6);
                // The result is stored in the combo-specific field, which ResultString reads in
                // place of the base result; this parser leaves the base result untouched.
                comboResult = (ComboEventResult)data[12];
                if (data[13] > 0)
                {
                    // The top three bits pick the door (0–7) and the low five bits pick the event
                    // (0–31). E.g. 0x25 gives door 1 and event 5, which is read from the
                    // single-door table; an index past a table's end falls to the catch.
                    int temp = data[13] >> 5;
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
                            EventName = SingleDoorEventNames.Names[(data[13] & 0x1f)];
                        }
                        else
                        {
                            EventName = EventNames.Names[(data[13] & 0x1f)];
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
                return SysaniaCommon.EnumToString.GetName(comboResult);
            }
        }
    }
}
