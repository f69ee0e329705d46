/*
 * Represents a multi-card group on an access-control device: a group number, a time group, and up
 * to five employees identified by card id. A group is built either empty or from a device frame.
 * Parsing resolves the frame's card ids against the employee cache in CacheManagement and
 * registers the group in each resolved employee's PriGroup. generateFrameData does the reverse and
 * builds a 33-byte request frame. Add, Edit and delete first send the matching write or delete
 * command through ComManagement, and touch the cached PriGroupList only when the device answers
 * Success. Equality throughout is based on Sid alone, so any two groups with the same number count
 * as the same cached entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalteTia.DataInfo.Package.OuputPackage;

namespace ZalteTia.DataInfo
{
    /// <summary>
    /// 多卡组
    /// </summary>
    [Serializable]
    public class PrivilegeGroup : ReadWriteDataInfo
    {
        public PrivilegeGroup()
            : base()
        {
            EmployeeList = new List<PrivilegeInfo>();
            // 255 is the default time-group number. If the time-group cache has no entry for it,
            // TimeGroup returns null and the group shows as valid all day.
            this.timeGroup = 255;
        }

        /// <summary>
        /// 数据解析
        /// </summary>
        /// <param name="data"></param>
        public PrivilegeGroup(byte[] data)
            : this()
        {
            // parseData runs after this() has created an empty EmployeeList, so the parsed cards
            // are appended to that list.
            this.parseData(data);
        }

        /// <summary>
        /// 数据解析
        /// </summary>
        /// <param name="data"></param>
        protected virtual void parseData(byte[] data)
        {
            // Frame layout as read here: byte 0 is the group number, byte 3 is the time group, and
            // five card-id slots start at offsets 5, 10, 15, 20 and 25.
            Sid = data[0];
            this.timeGroup = data[3];
            // Slots are read in order, and empty or unknown cards are skipped without leaving a
            // gap. For example, if slot 1 is empty and slot 2 holds a cached card, that employee
            // becomes EmployeeList[0] and person1.
            addCardToEmployeeList(data, 5);
            addCardToEmployeeList(data, 10);
            addCardToEmployeeList(data, 15);
            addCardToEmployeeList(data, 20);
            addCardToEmployeeList(data, 25);
            //将本组添加到所有的员工中
            foreach (var item in EmployeeList)
            {
                // Links the group back to each of its employees, so an employee's PriGroup lists
                // every group parsed with that employee's card.
                item.PriGroup.Add(this);
            }
        }

        /// <summary>
        /// 数据解析
        /// </summary>
        /// <param name="data"></param>
        protected virtual void addCardToEmployeeList(byte[] data, int startIndex)
        {
            UInt32 cardid = 0;
            // A card id of 0 means an empty slot and is ignored.
            cardid = CommonHandler.ByteArrayToUInt(data, startIndex);
            if (cardid > 0)
            {
                PrivilegeInfo employee = null;
                // Only cards already present in the employee cache become members. Card ids with
                // no cached employee are dropped silently.
                CacheManagement.Instance.Employees.TryGetValue(cardid, out employee);
                if (employee != null)
                {
                    EmployeeList.Add(employee);
                }
            }
        }

        /// <summary>
        /// 多卡组编号
        /// </summary>
        public Byte Sid
        {
            get;
            set;
        }

        /// <summary>
        /// 多卡组合使用的时间组编号
        /// </summary>
        public Byte timeGroup
        {
            get;
            set;
        }

        /// <summary>
        /// 多卡组编号字符串显示
        /// </summary>
        public string SidInfo
        {
            get
            {
                return String.Format("多卡组{0}", SidShow);
            }
        }

        /// <summary>
        /// 多卡组编号显示
        /// </summary>
        public Byte SidShow
        {
            get
            {
                // Converts the zero-based Sid into the number shown to users. For example, Sid 0
                // is shown as 1, and SidInfo then reads "多卡组1".
                return (Byte)(Sid + 1);
            }
        }


        /// <summary>
        /// 多卡组时间组
        /// </summary>
        public TimeGroup TimeGroup
        {
            get
            {
                try
                {
                    TimeGroup tg = null;
                    // TryGetValue leaves tg null when the time-group number has no cached entry.
                    // The catch also turns any exception from the lookup into null.
                    CacheManagement.Instance.TimeGroupList.TryGetValue(timeGroup, out tg);
                    return tg;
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
                // A null time group is reported with the fixed all-day text.
                if (this.TimeGroup == null)
                {
                    return "全天有效";
                }
                return this.TimeGroup.Info;
            }
        }


        public PrivilegeInfo person1
        {
            get
            {
                // person1 to person5 give slot-by-slot access to EmployeeList and return null for
                // positions beyond the current count.
                if (EmployeeList.Count > 0)
                {
                    return EmployeeList[0];
                }
                return null;
            }
        }

        public PrivilegeInfo person2
        {
            get
            {
                if (EmployeeList.Count > 1)
                {
                    return EmployeeList[1];
                }
                return null;
            }

        }

        public PrivilegeInfo person3
        {
            get
            {
                if (EmployeeList.Count > 2)
                {
                    return EmployeeList[2];
                }
                return null;
            }
        }


        public PrivilegeInfo person4
        {
            get
            {
                if (EmployeeList.Count > 3)
                {
                    return EmployeeList[3];
                }
                return null;
            }

        }


        public PrivilegeInfo person5
        {
            get
            {
                if (EmployeeList.Count > 4)
                {
                    return EmployeeList[4];
                }
                return null;
            }

        }

        public List<PrivilegeInfo> EmployeeList
        {
            get;
            private set;
        }

        public bool CanAddEmployee
        {
            get
            {
                // Five is the number of card slots in the frame that generateFrameData writes.
                return EmployeeList.Count < 5;
            }
        }

        public override void generateFrameData()
        {
            // The frame is 33 bytes long and its last byte holds the checksum. Bytes that are not
            // assigned below, such as 4, 9 and 29 to 31, stay zero.
            SrcData = new byte[33];
            SrcData[0] = this.Sid;
            SrcData[1] = 0xA6;
            // The member count written here is EmployeeList.Count, while the card slots below hold
            // at most five employees.
            SrcData[2] = (Byte)EmployeeList.Count;//数量
            this.SrcData[3] = this.timeGroup;
            if (EmployeeList.Count >= 1)
            {
                Array.Copy(CommonHandler.UIntToByteArray(EmployeeList[0].CardId), 0, SrcData, 5, 4);
            }
            else
            {
                // An unused slot is filled with four 0xFF bytes, because only 4 bytes of the
                // 5-byte array are copied.
                Array.Copy(new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF }, 0, SrcData, 5, 4);
            }

            if (EmployeeList.Count >= 2)
            {
                Array.Copy(CommonHandler.UIntToByteArray(EmployeeList[1].CardId), 0, SrcData, 10, 4);
            }
            else
            {
                Array.Copy(new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF }, 0, SrcData, 10, 4);
            }

            if (EmployeeList.Count >= 3)
            {
                Array.Copy(CommonHandler.UIntToByteArray(EmployeeList[2].CardId), 0, SrcData, 15, 4);
            }
            else
            {
                Array.Copy(new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF }, 0, SrcData, 15, 4);
            }

            if (EmployeeList.Count >= 4)
            {
                Array.Copy(CommonHandler.UIntToByteArray(EmployeeList[3].CardId), 0, SrcData, 20, 4);
            }
            else
            {
                Array.Copy(new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF }, 0, SrcData, 20, 4);
            }

            if (EmployeeList.Count >= 5)
            {
                Array.Copy(CommonHandler.UIntToByteArray(EmployeeList[4].CardId), 0, SrcData, 25, 4);
            }
            else
            {
                Array.Copy(new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF }, 0, SrcData, 25, 4);
            }

            // The checksum is computed last, after every other byte has been written.
            SrcData[SrcData.Length - 1] = getCheckSum(CmdType.Request);
        }


        public override bool Compare(ReadWriteDataInfo a)
        {
            PrivilegeGroup pg = a as PrivilegeGroup;
            // Compare is stricter than Equals. Besides the same Sid it needs the same time group
            // and the same employee at each of the five positions, so the same members in a
            // different order do not match.
            if (pg != null && this.Sid == pg.Sid)
            {
                //比较下卡组中是否完全相等
                if (pg.Sid == this.Sid
                    && pg.timeGroup == this.timeGroup
                    && this.person1 == pg.person1
                    && this.person2 == pg.person2
                    && this.person3 == pg.person3
                    && this.person4 == pg.person4
                    && this.person5 == pg.person5)
                {
                    return true;
                }
            }
            return false;
        }

        public override bool Equals(object obj)
        {
            // Matches any PrivilegeGroup with the same Sid, whatever its members or time group.
            // List operations such as IndexOf and Remove on PriGroupList rely on this.
            if (obj is PrivilegeGroup)
            {
                if ((obj as PrivilegeGroup).Sid == this.Sid)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return false;
        }

        public static bool operator ==(PrivilegeGroup a, PrivilegeGroup b)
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
            // Two groups that are distinct but non-null compare equal by group number alone, in
            // the same way as Equals.
            return a.Sid == b.Sid;
        }

        public static bool operator !=(PrivilegeGroup a, PrivilegeGroup b)
        {
            return !(a == b);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Add()
        {
            bool flag = false;
            // The cache is changed only after the device acknowledges the write. On failure
            // nothing is added and false is returned.
            if (ComManagement.Instance.SendRequest<CmdAck>(new WritePrivilegeGroup(this)) == CmdAck.Success)
            {
                CacheManagement.Instance.PriGroupList.Add(this);
                flag = true;
            }
            return flag;
        }

        public override bool Edit()
        {
            bool flag = false;
            if (ComManagement.Instance.SendRequest<CmdAck>(new WritePrivilegeGroup(this)) == CmdAck.Success)
            {
                // IndexOf finds the cached group with the same Sid through Equals, and this
                // instance then takes its place. If no cached group has that Sid, the method
                // returns false even though the device accepted the write.
                int index = CacheManagement.Instance.PriGroupList.IndexOf(this);
                if (index >= 0 && index < CacheManagement.Instance.PriGroupList.Count)
                {
                    CacheManagement.Instance.PriGroupList[index] = this;
                    flag = true;
                }
            }
            return flag;
        }

        public override bool delete()
        {
            bool flag = false;
            if (ComManagement.Instance.SendRequest<CmdAck>(new DeletePrivilegeGroup(this)) == CmdAck.Success)
            {
                // Remove drops the first cached group with the same Sid. The employee links are
                // cleaned up only if that removal succeeded.
                flag = (CacheManagement.Instance.PriGroupList.Remove(this));
                if (flag)
                {
                    //此处需要将权限中的多卡组删除
                    foreach (var item in this.EmployeeList)
                    {
                        // Each employee of this group has the group taken out of its PriGroup,
                        // undoing the linking done in parseData.
                        if (item.PriGroup.Contains(this))
                        {
                            item.PriGroup.Remove(this);
                        }
                    }
                }
            }
            return flag;
        }

        public bool haveSameGroup()
        {
            bool isSame = false;
            // Looks for a different group (another Sid) with the same time group, the same member
            // count and every member of this group, in any order. For example, {A,B} matches
            // {B,A}.
            foreach (var tmp in CacheManagement.Instance.PriGroupList)
            {
                if (tmp.Sid != this.Sid)
                {
                    if (tmp.timeGroup == this.timeGroup)
                    {
                        if (tmp.EmployeeList.Count == this.EmployeeList.Count)
                        {
                            foreach (var item in this.EmployeeList)
                            {
                                // isSame keeps the result of the last Contains check. A group with
                                // no employees never enters this loop, so isSame stays false and
                                // empty groups never match.
                                isSame = tmp.EmployeeList.Contains(item);
                                if (!isSame)
                                {
                                    break;
                                }
                            }
                            // Stops at the first matching group. Otherwise isSame is false after
                            // this group and the search goes on.
                            if (isSame)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            return isSame;
        }

        public bool employeeInThisGroup(PrivilegeInfo info)
        {
            // Membership is tested with Contains on EmployeeList.
            return EmployeeList.Contains(info);
        }
    }
}
