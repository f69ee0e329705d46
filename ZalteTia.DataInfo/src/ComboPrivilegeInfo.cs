/*
 * Holds one combination-access record: parseData fills it from a device frame, generateFrameData
 * builds the 65-byte frame sent back, and Add, Edit and delete keep the device and the in-memory
 * caches in step. Both byte layouts put Sid at 0, the name length at 7 and its text from 8, the
 * employee ID at 28, the password at 32, the expiry at 36, the time group at 42, the single-card
 * flag at 43, the finger bitmask at 47–48 and the card number at 50. Each write sends one request
 * through ComManagement and changes CacheManagement only when the device answers with
 * CmdAck.Success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZalteTia.DataInfo.Package.OuputPackage;
namespace ZalteTia.DataInfo
{
    [Serializable]
    public class ComboPrivilegeInfo : FingerPrivilegeInfo
    {
     
        public ComboPrivilegeInfo()
        {
            // Both collections start empty rather than null, so PriInfo and delete can read nGruop
            // without a null check.
            cacheFingerData =new Dictionary<int, byte[]>();
            nGruop = new List<NCardGroupInfo>();
        }

        public Dictionary<int, byte[]> cacheFingerData { private set; get; }
        /// <summary>
        /// Key of this record in CacheManagement.Instance.Employees, and the byte written at frame
        /// offset 6.
        /// </summary>
        public byte personId { get; set; }
        /// <summary>
        /// Any-combination groups this person belongs to; PriInfo uses them when nCard.nCard is 2,
        /// and delete unlinks the person from them.
        /// </summary>
        public List<NCardGroupInfo> nGruop { private set; get; }
        /// <summary>
        /// Fingers 1–8 come from bits 0–7 of the second byte and fingers 9–10 from bits 0–1 of the
        /// first. A set bit gives the finger its own number as ID, and a clear bit gives 0. For
        /// example, a second byte of 0x05 gives fingers 1 and 3 the IDs 1 and 3, and all the others
        /// 0.
        /// </summary>
        void readFingerIds(byte[] data,int startIndex)
        {
            for (int i = 0; i < 10;i++ )
            {
                if (i < 8)
                {
                    fingerIDs[i] = new Finger((FingerAssign)(i+1), (byte)(((data[startIndex + 1] >> i) & 1) == 1 ? (i+1) : 0));
                }
                else
                {
                    fingerIDs[i] = new Finger((FingerAssign)(i+1), (byte)(((data[startIndex] >> (i - 8)) & 1) == 1 ? (i+1) : 0));
                }
            }
        }
        /// <summary>
        /// Two records are equal when their Sid matches; no other field is compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is ComboPrivilegeInfo)
            {
                if ((obj as ComboPrivilegeInfo).Sid == this.Sid)
                {
                    return true;
                }
                return false;
            }
            else
            {
                return false;
            }
        }
        public static bool operator == (ComboPrivilegeInfo a,ComboPrivilegeInfo b)
        {
            if (ReferenceEquals(a, b)) return true;
            // The casts to Object make these null tests use reference comparison instead of
            // calling this operator again. Both-null was already handled by ReferenceEquals.
            if ((Object)a == null || (Object)b == null) return false;
            return a.Sid == b.Sid;
        }
        public static bool operator !=(ComboPrivilegeInfo a, ComboPrivilegeInfo b)
        {
            return !(a == b);
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override void parseData(byte[] data)
        {
            // Sid and timeGroup are read outside the try, so an array shorter than 43 bytes throws
            // from here. Any failure inside the try is swallowed, which leaves the fields assigned
            // before it updated and the rest unchanged.
            Sid = data[0];
            timeGroup = data[42];
            try
            {
                CardId = CommonHandler.ByteArrayToUInt(data, 50);
                personId = (byte)(CommonHandler.ByteArrayToUInt(data, 3));
                // The name is read only for a length byte of 1 to 20 (bytes 8-27, as CheckName
                // allows); otherwise Name keeps its previous value.
                if (data[7] > 0 && data[7] <= 20)
                {
                    Name = Encoding.UTF8.GetString(data, 8, data[7]);
                }
                EmployeeID = CommonHandler.ByteArrayToUInt(data, 28);
                password = CommonHandler.byteArrayToPasswordWithNoflag(data, 32);
                SingleCard = (data[43] == 1);
                expireTime = CommonHandler.readDateTime(data, 36);

                readFingerIds(data, 47);
            }
            catch { }
        }

        public override void generateFrameData()
        {
            // A fresh zeroed buffer each time, so an empty name or a false SingleCard leaves those
            // bytes 0. Byte 1 is set to 0xa2.
            SrcData = new byte[65];
            SrcData[0] = Sid;
            SrcData[1] = 0xa2;
            SrcData[6] = personId;
            if (!string.IsNullOrEmpty(Name))
            {
                byte[] b = System.Text.Encoding.UTF8.GetBytes(Name);
                SrcData[7] = (byte)b.Length;
                Array.Copy(b, 0, SrcData, 8, b.Length);
            }
            Array.Copy(CommonHandler.UIntToByteArray(EmployeeID), 0, SrcData, 28, 4);
            Array.Copy(CommonHandler.passwordTobyteArray(password), 0, SrcData, 32, 4);
            CommonHandler.setDateTime(expireTime, SrcData, 36);

            SrcData[42] = timeGroup;
            if (SingleCard)
            {
                SrcData[43] = 1;
            }
            Array.Copy(CommonHandler.UIntToByteArray(CardId), 0, SrcData, 50, 4);
            ushort fp = 0;
            for (int i = 0; i < fingerIDs.Length; i++)
            {
                if (fingerIDs[i].bAssign)
                {
                    // Finger n sets bit n-1. For example, fingers 1 and 10 give fp = 0x0201, so
                    // byte 47 = 0x02 and byte 48 = 0x01, which is the layout readFingerIds reads
                    // back.
                    fp |=(ushort)(0x01 << (fingerIDs[i].FingerAssignInt - 1));
                }
            }
            // The high byte of the mask goes to 47 and the low byte to 48.
            SrcData[47] = (byte)(fp >> 8);
            SrcData[48] = (byte)(fp & 0xFF);
            SrcData[64] = getCheckSum(1);
        }

        public override bool Add()
        {
            bool bAdd = false;
            // The cache entry is added only after the device acknowledges the write.
            if (CmdAck.Success == ComManagement.Instance.SendRequest<CmdAck>(new WritePrivilege(this)))
            {
                CacheManagement.Instance.Employees.Add(personId, this);
                bAdd = true;
            }
            return bAdd;
        }
        public override bool replaceNewCard(uint newID)
        {
            // CardId changes before Edit and goes back to the old number when Edit fails.
            uint oldID = CardId;
            CardId = newID;
            if(Edit())
            {
                return true;
            }
            CardId = oldID;
            return false;
        }
        /// <summary>
        /// Returns a label for the privilege type. SingleCard wins over everything else. Otherwise
        /// the global nCard.nCard mode picks the test: 1 means N+1 (membership in the N-card list),
        /// 0 means fixed combination (any PriGroup), and 2 means any combination (any nGruop). When
        /// its test fails, or for any other mode value, the label is "no privilege".
        /// </summary>
        public override string PriInfo
        {
            get
            {
                if (SingleCard)
                {
                    return "单人权限";
                }
                else if (CacheManagement.Instance.nCard.nCard == 1)
                {
                    if (CacheManagement.Instance.inNCard(this))
                    {
                        return "N+1权限";
                    }
                    return "无权限";
                }
                else if (CacheManagement.Instance.nCard.nCard == 0)
                {
                    if(PriGroup.Count>0)
                    {
                        return "固定组合权限";
                    }
                    return "无权限";
                }
                else if (CacheManagement.Instance.nCard.nCard == 2)
                {
                    if (nGruop.Count > 0)
                    {
                        return "任意组合权限";
                    }
                    return "无权限";
                    
                }
                else
                {
                    return "无权限";
                }
            }
        }
        public override bool Edit()
        {
            bool bE = false;
            // Sends the same write command as Add. On success it replaces the cache entry for
            // personId.
            if(CmdAck.Success== ComManagement.Instance.SendRequest<CmdAck>(new WritePrivilege(this)))
            {
                CacheManagement.Instance.Employees[personId] = this;
                // Removing and then re-adding this record in each fixed group makes the group hold
                // this instance in place of an earlier entry with the same Sid.
                foreach(var p in PriGroup)
                {
                    p.EmployeeList.Remove(this);
                    p.EmployeeList.Add(this);
                }
                bE = true;
            };
            return bE;
        }

        public override bool delete()
        {
            bool bDelete = false;
            if (CmdAck.Success == ComManagement.Instance.SendRequest<CmdAck>(
                new DeletePrivilegeInfo(this)))
            {
               
                // The cleanup below runs only when the device accepted the delete and the cache
                // really held personId. The return value reflects only these two steps; the
                // results of the later requests are ignored.
                bDelete = CacheManagement.Instance.Employees.Remove(personId);
                if (bDelete)
                {
                    
                    //FingerID
                    foreach (var p in this.fingerIDs)
                    {
                        if (p.bAssign)
                        {
                            // Each assigned finger is deleted on the device with its own request.
                            ComManagement.Instance.SendRequest<CmdAck>(new DeleteComboFingerID(p.FingerAssignInt, personId));
                        }
                    }
                    // 从固定组合中移除
                    foreach (var p in PriGroup)
                    {
                        if (p.EmployeeList.Contains(this))
                        {
                            p.EmployeeList.Remove(this);
                            // A fixed group left with no members is deleted from the device;
                            // otherwise it is rewritten without this person.
                            if (p.EmployeeList.Count == 0)
                            {
                                p.delete();
                            }
                            else
                            {
                                p.Edit();
                            }
                        }
                    }
                    // 从n+1中移除
                    if (CacheManagement.Instance.nCard.personList.Contains(this))
                    {
                        // The N+1 list is rewritten on the device after this person is taken out
                        // of it.
                        CacheManagement.Instance.nCard.personList.Remove(this);
                        CacheManagement.Instance.nCard.Edit();
                    }
                    // 从任意最大组合中删除
                    foreach (var p in nGruop)
                    {
                        if (p.personList.Contains(this))
                        {
                            p.personList.Remove(this);
                            // Any-combination groups follow the same rule as fixed groups: an
                            // emptied group is deleted, and any other group is edited.
                            if (p.personList.Count == 0)
                            {
                                p.delete();
                            }
                            else
                            {
                                p.Edit();
                            }
                        }
                    }
                }
            }
            return bDelete;
        }
    }
}
