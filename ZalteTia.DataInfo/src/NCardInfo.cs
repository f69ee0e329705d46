/*
 * Represents a multi-card opening rule: how many cards are needed, the owning person, up to
 * fifteen member people and a time group. The rule is read from and written to a 96-byte device
 * frame. Parsing resolves person IDs through the shared employee cache. generateFrameData rebuilds
 * the frame from the current fields, and Edit sends the rule to the device and, on success, makes
 * this instance the cached rule.
 */
using ZalteTia.DataInfo.Package.OuputPackage;
using System.Collections.Generic;

namespace ZalteTia.DataInfo
{
    [System.Serializable]
    public class NCardInfo : ReadWriteDataInfo
    {
        public ComboPrivilegeInfo person;


        public NCardInfo(byte[] data)
        {
            personList = new List<ComboPrivilegeInfo>();

            parseData(data);
        }

        /// <summary>
        /// Only a 96-byte frame starting with 0xA7 is parsed. Any other frame, an empty one (null)
        /// included, leaves every field at its default.
        /// </summary>
        protected virtual void parseData(byte[] data)
        {
            if (data != null && data.Length == 96 && data[0] == 0xa7)
            {
                // The owner's person ID sits in byte 8; an ID missing from the cache leaves person
                // null.
                personId = data[8];
                if (CacheManagement.Instance.Employees.ContainsKey(personId))
                {
                    person = CacheManagement.Instance.Employees[personId] as ComboPrivilegeInfo;
                }

                timeGroup = data[89];

                nCard = data[2];

                CardsCount = data[1];

                // Fifteen 5-byte member slots start at byte 14, with the person ID in each slot's
                // last byte (18, 23, … 88). Unknown IDs, non-combo records and repeats are
                // skipped.
                for (int i = 0; i < 15; i++)
                {
                    byte employeeid = data[18 + i * 5];
                    if (CacheManagement.Instance.Employees.ContainsKey(employeeid))
                    {
                        ComboPrivilegeInfo temp = CacheManagement.Instance.Employees[employeeid] as ComboPrivilegeInfo;
                        if (temp != null)
                        {
                            if (!personList.Contains(temp))
                            {
                                personList.Add(temp);
                            }
                        }
                    }
                }
            }
        }

        protected byte personId
        {
            get;
            set;
        }
        public byte CardsCount
        {
            get;
            set;
        }
        public byte nCard
        {
            get;
            set;
        }

        public List<ComboPrivilegeInfo> personList
        {
            get;
            set;
        }

        public override bool Add()
        {
            return true;
        }

        public override bool Edit()
        {
            bool bRet = false;
            // The cache is updated only after the device replies with Success; any other reply
            // leaves it unchanged and returns false.
            if (ComManagement.Instance.SendRequest<CmdAck>(new WriteNCard(this)) == CmdAck.Success)
            {
                CacheManagement.Instance.nCard = this;
                bRet = true;
            }
            return bRet;
        }

        public override bool delete()
        {
            return true;
        }

        public override bool Compare(ReadWriteDataInfo a)
        {
            NCardInfo b = a as NCardInfo;
            if (b != null)
            {
                // Only the card counts and the time group are compared, so differences in the
                // owner or the member list still count as equal. A null or other-typed argument
                // gives false.
                if (CardsCount == b.CardsCount 
                    && b.nCard == nCard 
                    && timeGroup == b.timeGroup
                   )
                {
                    return true;
                }
            }
            return false;
        }

        public byte timeGroup
        {
            get;
            set;
        }

        public TimeGroup TimeGroup
        {
            get
            {
                try
                {
                    TimeGroup temp = null;
                    // An unknown time group number yields null, which TimeGroupInfo shows as a
                    // fixed fallback label.
                    CacheManagement.Instance.TimeGroupList.TryGetValue(timeGroup, out temp);
                    return temp;
                }
                catch
                {
                    return null;
                }
            }
        }

        public string TimeGroupInfo
        {
            get
            {
                if (TimeGroup == null)
                {
                    return "全天有效";
                }
                else
                {
                    return TimeGroup.Info;
                }
            }
        }

        public override void generateFrameData()
        {
            // Every byte starts at 0xFF, so fields not written below, unused member slots
            // included, keep 0xFF.
            SrcData = new byte[96];
            for (int i = 0; i < 96;i++ )
            {
                SrcData[i] = 0xff;
            }
            SrcData[0] = 0xa7;
            SrcData[1] = CardsCount;
            SrcData[2] = nCard;
            // Without an owner, bytes 4–8 stay 0xFF.
            if (person != null)
            {
                SrcData[5] = 0x00;
                SrcData[6] = 0x00;
                SrcData[7] = 0x00;
                SrcData[4] = 0x00;

                SrcData[8] = person.personId;
            }
            // Each member fills its 5-byte slot at 14 + i*5 with four zero bytes and then the
            // person ID; e.g. i = 2 uses bytes 24–28.
            for (int i = 0; i < personList.Count;i++ )
            {
                SrcData[14 + i * 5] = 0x00;
                SrcData[15 + i * 5] = 0x00;
                SrcData[16 + i * 5] = 0x00;
                SrcData[17 + i * 5] = 0x00;
                SrcData[18 + i * 5] = personList[i].personId;
            }
            SrcData[89] = timeGroup;
            // The checksum goes in the final byte after all other fields are set.
            SrcData[95] = getCheckSum(0);
        }
    }
}
