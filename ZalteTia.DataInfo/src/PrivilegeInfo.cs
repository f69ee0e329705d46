/*
 * Represents one card holder's access record (card number, name, employee number, password,
 * expiry, time group and single-card flag) exchanged as a 65-byte frame. parseData fills the
 * properties from a frame, and generateFrameData builds the frame to send. Add, Edit and delete
 * send that frame through ComManagement. They update CacheManagement's Employees map and each
 * PrivilegeGroup's EmployeeList only after a Success reply. Equals and == look only at CardId,
 * while Compare checks every synced field, so anything relying on Equals matches records by card
 * number.
 */
using SysaniaCommon;
using SysaniaCommon.Text;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ZalteTia.DataInfo
{
    [Serializable()]
    public class PrivilegeInfo : ReadWriteDataInfo
    {
        /// <summary>
        /// timeGroup starts at 255, the same value a new TimeGroup takes as its sid and which
        /// TimeGroup.SidInfo shows as unrestricted.
        /// </summary>
        public PrivilegeInfo()
        {
            timeGroup = 255;
            PriGroup = new List<PrivilegeGroup>();
        }

        private string _zjm;

        /// <summary>
        /// Reads the layout generateFrameData writes: Sid at 0, CardId from 3, name length at 7 and
        /// name bytes from 8, EmployeeID from 28, password from 32, expiry from 36, time group at
        /// 42 and the single-card flag at 43. Sid, timeGroup and CardId are read outside the try,
        /// so a frame too short for them throws to the caller. A failure inside the try is
        /// swallowed and leaves the remaining fields at their earlier values.
        /// </summary>
        public virtual void parseData(byte[] data)
        {

            Sid = data[0];
            timeGroup = data[42];

            CardId = CommonHandler.ByteArrayToUInt(data, 3);

            try
            {
                // A length byte of 0 or above 20 leaves Name unchanged, so nothing is read past
                // the 20 bytes reserved for the name.
                if (data[7] > 0 && data[7] <= 20)
                {
                    Name = Encoding.UTF8.GetString(data, 8, data[7]);
                }
                EmployeeID = CommonHandler.ByteArrayToUInt(data, 28);
                password = CommonHandler.byteArrayToPasswordWithNoflag(data, 32);
                // Only the exact byte 1 counts as single-card; any other value reads as false.
                SingleCard = data[43] == 1;
                expireTime = CommonHandler.readDateTime(data, 36);
            }
            catch { }
        }

        public byte Sid { get; set; }
        /// <summary>
        /// 卡号
        /// </summary>
        public uint CardId { get; set; }

        /// <summary>
        /// True for a record with no name, employee number 0 and expireTime at DateTime.MinValue,
        /// which is the state a freshly constructed instance is in.
        /// </summary>
        public bool SuperPrivilege
        {
            get
            {
                if (string.IsNullOrWhiteSpace(Name) && EmployeeID == 0 && expireTime == DateTime.MinValue)
                {
                    return true;
                }
                return false;
            }
        }

        public virtual string GroupIDInfo
        {
            get
            {
                return string.Format("工号:{0}", EmployeeID);
            }
        }

        public string CardIDString
        {
            get
            {
                if (CardId > 0)
                {
                    return CardId.ToString();
                }
                return string.Empty;
            }
            set
            {
                // Any text uint.Parse refuses, such as null, letters or a value above 4294967295,
                // sets CardId to 0 rather than throwing.
                try
                {
                    CardId = uint.Parse(value);
                }
                catch
                {
                    CardId = 0;
                }
            }
        }

        /// <summary>
        /// 姓名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Computed from the current Name on each read, so a rename shows at once. Null while Name
        /// is blank.
        /// </summary>
        public string zjm
        {
            get
            {
                _zjm = string.IsNullOrWhiteSpace(Name) ? null : ZJM.HZToPYSimple(Name);

                return _zjm;
            }
        }

        /// <summary>
        /// Returns an empty string when the name passes, otherwise the first failing message. The
        /// length limit counts UTF-8 bytes, matching the 20-byte name field in the frame; a
        /// 21-letter ASCII name gives 21 bytes and is rejected.
        /// </summary>
        public string CheckName()
        {
            if (string.IsNullOrWhiteSpace(Name))
            {
                return "姓名不能为空";
            }
            if (!RegexPlus.checkRegularLetters(Name))
            {
                return SysaniaCommon.CommonHandler.RegularLettersError;
            }
            if (Encoding.UTF8.GetBytes(Name).Length > 20)
            {
                return "姓名最长为20个字母或10个汉字";
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns an empty string on success; CardId 0 always fails here because CardIDString
        /// shows it as empty text.
        /// </summary>
        public string checkCardNum()
        {
            if (string.IsNullOrWhiteSpace(CardIDString) || CardId == 0)
            {
                return "卡号不能为空";
            }

            if (!RegexPlus.checkHexLetterOnly(CardIDString))
            {
                return "卡号格式错误";
            }

            return string.Empty;
        }

        protected int NameLength
        {
            get
            {
                if (string.IsNullOrEmpty(Name))
                {
                    return 0;
                }
                return Encoding.UTF8.GetBytes(Name).Length;
            }
        }

        /// <summary>
        /// 工号
        /// </summary>
        public uint EmployeeID { get; set; }

        /// <summary>
        /// 强制开锁密码
        /// </summary>
        public string password { get; set; }

        public string PasswordInfo
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(password))
                {
                    return "已经加密";
                }
                return "未加密";
            }
        }

        /// <summary>
        /// 有效期
        /// </summary>
        public DateTime expireTime { get; set; }

        /// <summary>
        /// 时段组
        /// </summary>
        public byte timeGroup { get; set; }

        /// <summary>
        /// 时段组
        /// </summary>
        public TimeGroup TimeGroup
        {
            // Looks the timeGroup byte up in the cached TimeGroupList on every read; a missing key
            // or any exception gives null, which TimeGroupInfo shows as valid all day.
            get
            {
                try
                {
                    TimeGroup t = null;
                    CacheManagement.Instance.TimeGroupList.TryGetValue(timeGroup, out t);
                    return t;
                }
                catch { return null; }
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
                return TimeGroup.Info;
            }
        }

        /// <summary>
        /// 是否单人权限
        /// </summary>
        public bool SingleCard { get; set; }

        /// <summary>
        /// The single-card flag takes precedence, so a single-card record reports so even when
        /// PriGroup holds groups.
        /// </summary>
        public virtual string PriInfo
        {
            get
            {
                if (SingleCard)
                {
                    return "单人权限";
                }

                if (PriGroup.Count == 0)
                {
                    return "无权限";
                }

                return "组合权限";
            }
        }

        /// <summary>
        /// 权限组
        /// </summary>
        public List<PrivilegeGroup> PriGroup { get; private set; }

        /// <summary>
        /// Lists group numbers 1-based, each followed by a space: groups with Sid 0 and 2 give "1 3
        /// ", and an empty list gives an empty string.
        /// </summary>
        public string PriGroupInfo
        {
            get
            {
                string str = string.Empty;
                foreach (var item in PriGroup)
                {
                    str += (item.Sid + 1) + " ";
                }
                return str;
            }
        }

        /// <summary>
        /// Builds the 65-byte frame parseData reads back, with marker 0xa2 at index 1; bytes never
        /// set, such as index 2 and 44 to 63, stay zero. CheckName must have passed so the name
        /// fits the 20 bytes before EmployeeID at 28. The checksum is written last, after every
        /// other byte is filled.
        /// </summary>
        public override void generateFrameData()
        {
            SrcData = new byte[65];
            SrcData[0] = Sid;
            SrcData[1] = 0xa2;
            Array.Copy(CommonHandler.UIntToByteArray(CardId), 0, SrcData, 3, 4);
            if (!string.IsNullOrEmpty(Name))
            {
                byte[] nameByteArray = Encoding.UTF8.GetBytes(Name);
                SrcData[7] = (byte)nameByteArray.Length;
                Array.Copy(nameByteArray, 0, SrcData, 8, nameByteArray.Length);
            }
            Array.Copy(CommonHandler.UIntToByteArray(EmployeeID), 0, SrcData, 28, 4);
            Array.Copy(CommonHandler.passwordTobyteArray(password), 0, SrcData, 32, 4);
            CommonHandler.setDateTime(expireTime, SrcData, 36);
            SrcData[42] = timeGroup;
            // Byte 43 stays 0 for a shared record, matching parseData, which treats only 1 as
            // single-card.
            if (SingleCard)
            {
                SrcData[43] = 1;
            }
            SrcData[64] = getCheckSum(1);
        }

        #region ReadWriteDataInfo 成员

        /// <summary>
        /// Null, empty and whitespace count as the same unset password; otherwise the strings must
        /// match exactly.
        /// </summary>
        private bool comparePassword(string psw, string psw1)
        {
            if (string.IsNullOrWhiteSpace(psw) && string.IsNullOrWhiteSpace(psw1))
            {
                return true;
            }
            return psw == psw1;
        }

        /// <summary>
        /// Matches down to the whole second, so differences in milliseconds or DateTimeKind do not
        /// count.
        /// </summary>
        private bool compareExpireTime(DateTime d1, DateTime d2)
        {
            if (d1.Year == d2.Year && d1.Month == d2.Month && d1.Day == d2.Day &&
                d1.Hour == d2.Hour && d1.Minute == d2.Minute && d1.Second == d2.Second)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sid and PriGroup are not part of the check, unlike every field generateFrameData writes
        /// from the record's own values.
        /// </summary>
        public override bool Compare(ReadWriteDataInfo a)
        {
            PrivilegeInfo info = a as PrivilegeInfo;
            if (info != null && CardId == info.CardId && info.Name == Name &&
                comparePassword(info.password, password) && SingleCard == info.SingleCard &&
                compareExpireTime(expireTime, info.expireTime) && timeGroup == info.timeGroup &&
                EmployeeID == info.EmployeeID)
            {
                return true;
            }
            return false;
        }

        #endregion

        public override bool Equals(Object obj)
        {
            if (obj is PrivilegeInfo)
            {
                if ((obj as PrivilegeInfo).CardId == CardId)
                {
                    return true;
                }

                return false;
            }

            return false;
        }

        public static bool operator ==(PrivilegeInfo a, PrivilegeInfo b)
        {
            if (Object.ReferenceEquals(a, b))
            {
                return true;
            }

            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }

            return a.CardId == b.CardId;
        }

        public static bool operator !=(PrivilegeInfo a, PrivilegeInfo b)
        {
            return !(a == b);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Writes to the device first and caches the record under CardId only after a Success
        /// reply, so a failed write changes nothing locally.
        /// </summary>
        public override bool Add()
        {
            bool ret = false;
            if (ComManagement.Instance.SendRequest<CmdAck>(new DataInfo.Package.OuputPackage.WritePrivilege(this)) == CmdAck.Success)
            {
                CacheManagement.Instance.Employees.Add(this.CardId, this);

                ret = true;
            }

            return ret;
        }
        /// <summary>
        /// On success the cache entry for CardId is replaced, and each group drops and re-adds the
        /// record so it holds this instance; the removal finds the stored entry because Equals
        /// compares CardId.
        /// </summary>
        public override bool Edit()
        {
            bool ret = false;
            if (ComManagement.Instance.SendRequest<CmdAck>(new DataInfo.Package.OuputPackage.WritePrivilege(this)) == CmdAck.Success)
            {
                CacheManagement.Instance.Employees[this.CardId] = this;
                foreach (var item in PriGroup)
                {
                    item.EmployeeList.Remove(this);
                    item.EmployeeList.Add(this);
                }

                ret = true;
            }

            return ret;
        }
        /// <summary>
        /// Returns the cache removal result, so a device delete for a card that was not cached
        /// returns false and skips the group cleanup.
        /// </summary>
        public override bool delete()
        {
            bool ret = false;
            if (ComManagement.Instance.SendRequest<CmdAck>(new DataInfo.Package.OuputPackage.DeletePrivilegeInfo(this)) == CmdAck.Success)
            {
                ret = CacheManagement.Instance.Employees.Remove(this.CardId);
                if (ret)
                {
                    foreach (var item in PriGroup)
                    {
                        if (item.EmployeeList.Contains(this))
                        {
                            item.EmployeeList.Remove(this);
                            // A group left with no members is deleted; otherwise it is re-sent
                            // with its shorter list.
                            if (item.EmployeeList.Count == 0)
                            {
                                item.delete();
                            }
                            else
                            {
                                item.Edit();
                            }
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// 更换新卡,原先的卡删除
        /// </summary>
        /// <param name="newID"></param>
        public virtual bool replaceNewCard(uint newID)
        {
            uint oldID = CardId;
            CardId = newID;
            if (Add())
            {
                CardId = oldID;

                foreach (var item in PriGroup)
                {
                    item.EmployeeList.Remove(this);
                }
                CacheManagement.Instance.Employees.Remove(oldID);
                CardId = newID;
                foreach (var item in PriGroup)
                {
                    item.EmployeeList.Add(this);
                    item.Edit();
                }
                return true;
            }
            // A refused or failed write leaves the record on its old number.
            CardId = oldID;
            return false;
        }
    }
}
