/*
 * Answers uniqueness and allocation queries over the shared employee cache and builds new employee
 * records for the device type in use. Each query scans or sorts the cache's values afresh, so
 * results reflect its current contents, and nothing is stored here. A new record gets an employee
 * ID and the lowest free Sid. Combo records also get the lowest free person ID from 2 upward, and
 * finger and combo records get ten unassigned finger slots.
 */
using System;
using System.Linq;
using GalaSoft.MvvmLight;

namespace ZalteTia.DataInfo
{
    public class EmployeeManagement : DataManagement<PrivilegeInfo>
    {
        public bool haveSameEmployee(uint employee)
        {
            // ID 0 counts as already taken, so it is never accepted as a new employee ID.
            if (employee == 0)
            {
                return true;
            }
            var query = CacheManagement.Instance.Employees.Values.Where(info => info.EmployeeID == employee);
            if (query != null && query.Count() > 0)
            {
                return true;
            }
            return false;
        }

        public bool haveSameCardID(uint cardid)
        {
            // Card ID 0 gets no special case here, unlike the employee check above.
            var query = CacheManagement.Instance.Employees.Values.Where(info => info.CardId == cardid);
            if (query != null && query.Count() > 0)
            {
                return true;
            }
            return false;
        }

        public bool haveSameSID(byte sid)
        {
            var query = CacheManagement.Instance.Employees.Values.Where(info => info.Sid == sid);
            if (query != null && query.Count() > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns one past the highest employee ID, truncated to a byte, so a
        /// highest ID of 255 wraps to 0. With no employees it falls back to FingerStartID.
        /// </summary>
        public byte getNextEmployeeID()
        {

            var query = CacheManagement.Instance.Employees.Values.OrderByDescending((info)=>(info.EmployeeID));
            if (query != null &&  query.Count() > 0)
            {
                return (byte)(query.First().EmployeeID + 1);
            }

            return CacheManagement.Instance.FingerStartID;
        }

        public uint getNextCardID()
        {
            // Returns the highest card ID plus one as a uint, so unlike the employee ID it does
            // not wrap at 255. An empty cache falls back to EmployeeStartID.
            var query = CacheManagement.Instance.Employees.Values.OrderByDescending((info) => (info.CardId));
            if (query != null && query.Count() > 0)
            {
                return (query.First().CardId + 1);
            }
            return CacheManagement.Instance.EmployeeStartID;
        }

        public string getEmployeeByFingerId(int fingerId)
        {
            // The first match in the cache's enumeration order wins. The result joins the holder's
            // name and the finger's enum name, and it is empty when no finger has this ID.
            foreach (var info in CacheManagement.Instance.Employees.Values)
            {
                FingerPrivilegeInfo temp = info as FingerPrivilegeInfo;
                if (temp != null)
                {
                    foreach (var finger in temp.fingerIDs)
                    {
                        if (finger.fingerId == fingerId)
                        {
                            return string.Format("{0}的{1}", temp.Name, finger.name);
                        }
                    }
                }
            }
            return string.Empty;
        }

        public byte getNewSid(byte sid = 0)
        {
            // Walks the Sids in ascending order from the start value and returns the first gap.
            // E.g. Sids 0, 1, 3 with start 0 return 2, and an empty cache returns the start
            // itself.
            var query = CacheManagement.Instance.Employees.Values.OrderBy((info) => info.Sid);
            foreach (var info in query)
            {
                if (info.Sid != sid)
                {
                    return sid;
                }
                else
                {
                    sid++;
                }
            }
            return sid;
        }

        public byte getNewPersonId(byte sid = 2)
        {
            // Works like getNewSid but ignores person IDs below 2, so numbering starts at 2; e.g.
            // person IDs 0, 2, 3, 5 give 4.
            var query = CacheManagement.Instance.Employees.Values.OrderBy((info) => (info as ComboPrivilegeInfo).personId);
            foreach (var info in query)
            {
                if ((info as ComboPrivilegeInfo).personId >= 2)
                {
                    if ((info as ComboPrivilegeInfo).personId != sid)
                    {
                        return sid;
                    }
                    else
                    {
                        sid++;
                    }
                }
            }
            return sid;
        }

        public override PrivilegeInfo GenerateDataInfo()
        {

            // The device type picks the record class. Finger devices get finger slots, IC devices
            // get a plain record, and any other type gets a combo record with both a person ID and
            // finger slots.
            if (ServerType.deviceType == DeviceType.FINGER)
            {
                FingerPrivilegeInfo info = new FingerPrivilegeInfo()
                {
                    EmployeeID = getNextEmployeeID(),
                    Sid = getNewSid(0),
                    expireTime = DateTime.Now.AddYears(20),
                    SingleCard = true,
                };
                // The card ID follows the Sid, so Sid 0 gives card 1.
                info.CardId = info.Sid + 1u;
                // Ten slots get assignments 1–10 and finger ID 0, which Finger reports as not yet
                // captured.
                for (int i = 0; i < 10; i++)
                {
                    info.fingerIDs[i] = new Finger((FingerAssign)(i + 1), 0);
                }

                return info;
            }
            else if (ServerType.deviceType == DeviceType.IC)
            {
                PrivilegeInfo info = new PrivilegeInfo()
                {
                    EmployeeID = getNextEmployeeID(),
                    Sid = getNewSid(0),
                    expireTime = DateTime.Now.AddYears(20),
                    SingleCard = true,
                };

                return info;
            }
            else
            {
                ComboPrivilegeInfo info = new ComboPrivilegeInfo()
                {
                    EmployeeID = getNextEmployeeID(),
                    Sid = getNewSid(0),
                    personId = getNewPersonId(2),
                    expireTime = DateTime.Now.AddYears(20),
                    SingleCard = true
                };

                for (int i = 0; i < 10; i++)
                {
                    info.fingerIDs[i] = new Finger((FingerAssign)(i + 1), 0);
                }

                return info;
            }

        }

        public System.Collections.Generic.List<ComboPrivilegeInfo> getNCardEmployee()
        {
            System.Collections.Generic.List<ComboPrivilegeInfo> ret = new System.Collections.Generic.List<ComboPrivilegeInfo>();
            // Collects the employees not marked SingleCard and casts each one to the combo record
            // type with as.
            var query = CacheManagement.Instance.Employees.Values.Where((info) => !info.SingleCard);
            foreach (var info in query)
            {
                ret.Add(info as ComboPrivilegeInfo);
            }
            return ret;
        }
    }
}
