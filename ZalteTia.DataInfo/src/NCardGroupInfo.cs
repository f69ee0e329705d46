using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ZalteTia.DataInfo
{
    [Serializable]
    public class NCardGroupInfo : ReadWriteDataInfo
    {
        /// <summary>
        /// Builds a group from a received frame; the member list is created before parseData runs
        /// because parsing appends to it.
        /// </summary>
        public NCardGroupInfo(byte[] data)
        {
            personList = new List<ComboPrivilegeInfo>();
            parseData(data);
        }

        /// <summary>
        /// Creates an empty group with no members, for filling in before it is written to the
        /// device.
        /// </summary>
        public NCardGroupInfo()
        {
            personList = new List<ComboPrivilegeInfo>();
        }

        public byte sid { get; set; }
        public string SidInfo
        {
            get
            {
                return string.Format("任意组{0}", SidShow);
            }
        }
        /// <summary>
        /// One-based number for display: sid 0 shows as 1. The cast back to byte makes sid 255 wrap
        /// to 0.
        /// </summary>
        public byte SidShow { get { return (byte)(sid + 1); } }

        /// <summary>
        /// Reads the group id from byte 0, the time group from byte 3 and the required card count
        /// from byte 4. Each member takes a 5-byte slot whose id byte sits at offset 9 + i*5, the
        /// same layout generateFrameData writes.
        /// </summary>
        protected virtual void parseData(byte[] data)
        {
            sid = data[0];
            timeGroup = data[3];
            CardsCount = data[4];

            //在此处需要取出所有人员与组的对应关系
            for (int i = 0; i < data[2] || i < 15; i++)
            {
                byte pid = data[9 + i * 5];
                // Keeps an id only if the employee cache holds it as a ComboPrivilegeInfo; the
                // Contains check stops one person being added twice.
                if (CacheManagement.Instance.Employees.ContainsKey(pid))
                {
                    ComboPrivilegeInfo employee = CacheManagement.Instance.Employees[pid] as ComboPrivilegeInfo;
                    if (employee != null && !personList.Contains(employee))
                        personList.Add(employee);
                }
            }
            // Registers this group in each member's nGruop list. delete removes these back
            // references again.
            foreach (var p in personList)
                p.nGruop.Add(this);
        }

        //组内需要刷卡的数量
        public byte CardsCount { get; set; }

        //组内成员
        public List<ComboPrivilegeInfo> personList { get; set; }

        public string personString
        {
            get
            {
                // With no members the property returns a fixed placeholder. Otherwise each name is
                // followed by a space, which leaves a trailing space.
                if (personList.Count > 0)
                {
                    StringBuilder sb = new StringBuilder();
                    foreach (var per in personList)
                        sb.Append(per.Name + " ");
                    return sb.ToString();
                }
                return "暂无";
            }
        }

        public override bool Add()
        {
            // The group enters the local cache only after the device acknowledges the write with
            // Success. No duplicate check is made here.
            if (ComManagement.Instance.SendRequest<CmdAck>(
                            new Package.OuputPackage.WriteNCardGroup(this)) == CmdAck.Success)
            {
                CacheManagement.Instance.nGroupList.Add(this);
                return true;
            }
            return false;
        }

        public override bool Edit()
        {
            bool flag = false;
            if (ComManagement.Instance.SendRequest<CmdAck>(
                            new Package.OuputPackage.WriteNCardGroup(this)) == CmdAck.Success)
            {
                // IndexOf uses the sid-based Equals, so the cached entry with the same sid is
                // replaced. If no such entry exists, the method returns false even though the
                // write was sent.
                int index = CacheManagement.Instance.nGroupList.IndexOf(this);
                if (index >= 0 & index < CacheManagement.Instance.nGroupList.Count)
                {
                    CacheManagement.Instance.nGroupList[index] = this;
                    flag = true;
                }
            }
            return flag;
        }

        public override bool delete()
        {
            bool flag = false;
            if (ComManagement.Instance.SendRequest<CmdAck>(
                new Package.OuputPackage.DeleteNGroup(sid)) == CmdAck.Success)
            {
                //删除对所有相关人员的引用，方便怎么调用时，能讲所有的相关引用都删除干净
                flag = CacheManagement.Instance.nGroupList.Remove(this);
                if (flag)
                {
                    foreach (var per in personList)
                    {
                        if (per.nGruop.Contains(this))
                            per.nGruop.Remove(this);
                    }
                }
            }
            return flag;
        }

        /// <summary>
        /// Compares the card count, the number of members and the time group. It does not check
        /// which persons are members.
        /// </summary>
        public override bool Compare(ReadWriteDataInfo a)
        {
            NCardGroupInfo obj = a as NCardGroupInfo;
            if (obj != null)
            {
                if (CardsCount == obj.CardsCount &&
                    personList.Count == obj.personList.Count &&
                    timeGroup == obj.timeGroup)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Two groups are equal when their sid values match, whatever their other settings.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is NCardGroupInfo)
            {
                if ((obj as NCardGroupInfo).sid == sid)
                    return true;
                else
                    return false;
            }
            return false;
        }

        public static bool operator == (NCardGroupInfo a, NCardGroupInfo b)
        {
            // If both are null, or both are same instance, return true.
            if (System.Object.ReferenceEquals(a, b))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }

            // Return true if the fields match:
            return a.sid == b.sid;

        }

        public static bool operator != (NCardGroupInfo a, NCardGroupInfo b)
        {
            return !(a == b);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        //假日组
        public byte timeGroup { get; set; }

        /// <summary>
        /// Looks up the time group record by the stored id. A missing key or any exception yields
        /// null.
        /// </summary>
        public TimeGroup TimeGroup
        {
            get
            {
                try
                {
                    TimeGroup temp=null;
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
                // With no matching time group the fallback text for all-day validity is shown.
                if(TimeGroup==null)
                    return "全天有效";
                return TimeGroup.Info;
            }
        }
        /// <summary>
        /// Builds the 89-byte write frame. Unused bytes stay 0xff and the last byte holds the
        /// checksum. Member i gets four zero bytes and then its personId at 9 + i*5. For example,
        /// two members fill bytes 5–9 and 10–14, with ids at 9 and 14. Sixteen slots fit before
        /// byte 88.
        /// </summary>
        public override void generateFrameData()
        {
            SrcData = new byte[89];
            for (int i = 0; i < 89; i++)
                SrcData[i] = 0xff;
            SrcData[0] = sid;
            SrcData[1] = 0xa8;
            SrcData[2] = (byte)personList.Count;
            SrcData[3] = timeGroup;
            SrcData[4] = CardsCount;
            for (int i = 0; i < personList.Count; i++)
            {
                SrcData[5 + i * 5] = 0;
                SrcData[6 + i * 5] = 0;
                SrcData[7 + i * 5] = 0;
                SrcData[8 + i * 5] = 0;
                SrcData[9 + i * 5] = personList[i].personId;
            }
            SrcData[88] = getCheckSum(1);
        }

        /// <summary>
        /// 是否有同样的设置
        /// </summary>
        /// <returns></returns>
        public bool haveSameGroup()
        {
            // Looks for another cached group, one with a different sid, that has the same card
            // count, time group and member count and contains every member of this group.
            bool flag = false;
            //判断有没有同样的组包含了相同的人员
            foreach (var info in CacheManagement.Instance.nGroupList)
            {
                if (info.sid != sid)
                {
                    if (info.CardsCount == CardsCount)
                    {
                        if (info.timeGroup == timeGroup && personList.Count == info.personList.Count)
                        {
                            // The flag stays true only while every member is found. When both
                            // lists are empty the loop never runs and the flag stays false, so
                            // empty groups are never reported as duplicates.
                            foreach (var per in personList)
                            {
                                flag = info.personList.Contains(per);
                                if (!flag)
                                    break;
                            }
                            //如果包含 的人都是相同， 那么有相同的
                        }
                        else flag = false;
                    }
                    else flag = false;
                    if (flag)
                        break;
                }
            }
            return flag;
        }

        public bool employeeInThisGroup(PrivilegeInfo info)
        {
            // Membership is tested with the list's Contains, which uses the equality of the
            // element type.
            return personList.Contains(info);
        }
    }
}
