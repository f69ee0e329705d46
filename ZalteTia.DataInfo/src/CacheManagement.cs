/*
 * Keeps one shared in-memory copy of the device's time groups, employees, privilege groups, N-card
 * data and event records, all read over the serial link through ComManagement.SendRequest.
 * loadCache fills the configuration lists, and LoadEventList / LoadComboEventList fill EventList.
 * Both check the comerror flag after each request and return false at the first communication
 * error. LoadFinished and EventLoaded make repeated calls return at once without new reads.
 * Calling reConnect resets both flags, so the next load reads from the device again; call it after
 * the port or device changes.
 */
using ZalteTia.DataInfo.Message;
using System;
using System.Collections.Generic;
using System.Linq;
using ZalteTia.DataInfo.Package.OuputPackage;
using GalaSoft.MvvmLight.Messaging;

namespace ZalteTia.DataInfo
{
    /// <summary>
    /// 本地记录的配置信息
    /// </summary>
    [Serializable]
    public class CacheManagement
    {
        /// <summary>
        /// 时间组最大数量：支持时间组的数量
        /// </summary>
        public const int MaxTimeGroup = 16;

        /// <summary>
        /// 员工最大数量
        /// 指纹门禁员工设置为89,指纹CARD门禁设置为392,单卡门禁设置为200,双考权限组设置为200
        /// </summary>
        public static int MaxEmployees = 200;

        /// <summary>
        /// 事件最大数量，事件为256*256字节，减去1个字节，减去结束的校验码1个字节，为65500，用于逻辑判断
        /// </summary>
        public static int MaxEventCount
        {
            get
            {
                // Combo devices report 200000 event slots and the others 65500. The event loaders
                // use MaxEventCount - 1 as the top index when the event store has wrapped.
                if (ServerType.deviceType == DeviceType.COMBO)
                {
                    return 200000;
                }
                else
                {
                    return 65500;
                }
            }
        }

        /// <summary>
        /// 指纹员工的最大数量
        /// </summary>
        public int MaxFingerCount
        {
            get
            {
                // An instance property, unlike the static limits around it: 89 for FINGER devices
                // and 392 for every other device type.
                if (ServerType.deviceType == DeviceType.FINGER)
                {
                    return 89;
                }
                else
                {
                    return 392;
                }
            }
        }

        /// <summary>
        /// 权限组最大数量：支持时间组的数量
        /// </summary>
        public const int MaxPrivilegeGroup = 32;

        /// <summary>
        /// 考勤最大组数
        /// </summary>
        public const int MaxNCardGroup = 8;

        /// <summary>
        /// Set by the ComMessage handler registered in the constructor. ComManagement sends that
        /// message with Error = true when sending or receiving throws. Loaders reset it to false
        /// and then test it after every request, so one failed exchange aborts the whole load.
        /// </summary>
        private bool comerror = false;

        /// <summary>
        /// 存储所有员工信息
        /// </summary>
        public Dictionary<uint, PrivilegeInfo> Employees { get; private set; }

        /// <summary>
        /// 时间组列表
        /// </summary>
        public Dictionary<int, TimeGroup> TimeGroupList { get; private set; }

        /// <summary>
        /// 权限组列表
        /// </summary>
        public List<PrivilegeGroup> PriGroupList { get; private set; }

        public List<EventInfo> EventList { get; private set; } 

        /// <summary>
        /// 考勤卡组列表
        /// </summary>
        public List<NCardGroupInfo> nGroupList { get; private set; }
        /// <summary>
        /// 发送N卡组的信息
        /// </summary>
        public NCardInfo nCard { get; set; }

        /// <summary>
        /// Returns false whenever no N-card data has been loaded, which is the case before
        /// loadCache and on non-combo devices. Otherwise it matches info against the single person
        /// and against personList. It reads Instance rather than this, but the private constructor
        /// makes Instance the only object.
        /// </summary>
        public bool inNCard(ComboPrivilegeInfo info)
        {
            if (Instance.nCard != null)
            {
                if (info.Equals(Instance.nCard.person) || Instance.nCard.personList.Contains(info))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 起始编码可以由10000开始
        /// </summary>
        public uint EmployeeStartID = 10000;

        /// <summary>
        /// fingerID起始值从默认的1开始了parage = false 固定为1
        /// </summary>
        public byte FingerStartID = 1;

        private CacheManagement()
        {
            // This registration lives as long as the singleton, so any ComMessage updates
            // comerror, even one from an unrelated request. That is why the loaders clear the flag
            // before they start.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<ComMessage>(this, (m) =>
            {
                this.comerror = m.Error;
            });    
        
            Employees = new Dictionary<uint, PrivilegeInfo>();
            TimeGroupList = new Dictionary<int, TimeGroup>();
            PriGroupList = new List<PrivilegeGroup>();
            EventList = new List<EventInfo>();
            nGroupList = new List<NCardGroupInfo>();
        }
        /// <summary>
        /// 连接发生改变后一些必要信息重新加载
        /// </summary>
        public void reConnect()
        {
            // Only flags and events are reset here. The other lists are cleared by loadCache
            // itself the next time it runs with LoadFinished false.
            LoadFinished = false;
            EventLoaded = false;
            EventList.Clear();
        }
        
        /// <summary>
        /// 加载员工信息
        /// </summary>
        public bool LoadFinished { get; private set; }
        public bool loadCache()
        {
            // Lists are cleared and read again only while LoadFinished is false, so a second call
            // without reConnect keeps what the first one loaded.
            comerror = false;

            if (!LoadFinished)
            {
                TimeGroupList.Clear();
                PriGroupList.Clear();
                Employees.Clear();
                nGroupList.Clear();

                // Key 255 gets a default TimeGroup before any device reads, so it is present in
                // every loaded list alongside the device's groups.
                TimeGroupList.Add(255, new TimeGroup());
                
                for (int i = 0; i < MaxTimeGroup; i++)
                {
                    // The slot index goes out as a byte. A null reply, for example after a
                    // timeout, is skipped, and each group is keyed by its own sid rather than by
                    // the loop index.
                    TimeGroup tg = ComManagement.Instance.SendRequest<TimeGroup>(new ReadTimeGroup((byte)i));
                    if (tg != null)
                    {
                        TimeGroupList.Add(tg.sid, tg);
                    }
                    if (comerror)
                    {
                        return false;
                    }
                }
                // MaxEmployees is static and writable, so the number of slots read is whatever
                // value it holds when loading starts; the default is 200.
                for (int i = 0; i < MaxEmployees; i++)
                {
                    PrivilegeInfo pi = ComManagement.Instance.SendRequest<PrivilegeInfo>(new ReadPrivilege((byte)i));
                    if (pi != null)
                    {
                        // Combo records are keyed by personId and the others by CardId. On a
                        // duplicate key Add throws and the empty catch drops the later record, so
                        // the first one read is kept.
                        try{
                            if (ServerType.deviceType == DeviceType.COMBO)
                            {
                                Employees.Add((pi as ComboPrivilegeInfo).personId, pi);
                            }
                            else
                            {
                                Employees.Add(pi.CardId, pi);
                            }
                        }
                        catch
                        { 
                        }
                    }
                    if (comerror)
                    {
                        return false;
                    }
                }
                for (int i = 0; i < MaxPrivilegeGroup; i++)
                {
                    // Empty replies are skipped, so list positions follow slot order but need not
                    // equal slot numbers.
                    PrivilegeGroup pg = ComManagement.Instance.SendRequest<PrivilegeGroup>(new ReadComboGroup((byte)i));
                    if (pg != null)
                    {
                        PriGroupList.Add(pg);
                    }
                    if (comerror)
                    {
                        return false;
                    }
                }
                if (ServerType.deviceType == DeviceType.COMBO)
                {
                    // nCard is assigned even when the reply is null, and inNCard then returns
                    // false for everyone.
                    nCard = ComManagement.Instance.SendRequest<NCardInfo>(new ReadNCard());
                    if (comerror)
                    {
                        return false;
                    }
                    for (int i = 0; i < CacheManagement.MaxNCardGroup; i++)
                    {
                        NCardGroupInfo pg = ComManagement.Instance.SendRequest<NCardGroupInfo>(new ReadNCardGroup((byte)i));
                        if (pg != null)
                        {
                            nGroupList.Add(pg);
                        }
                        if (comerror)
                        {
                            return false;
                        }
                    }      
                }
            }
            // Reached only when no request set comerror. An early false return leaves LoadFinished
            // false, so the next call clears the lists and reads everything again.
            LoadFinished = true;
            return true;
        }
        /// <summary>
        /// 记录读取的状态
        /// </summary>
        public bool EventLoaded { get; private set; }

        /// <summary>
        /// Reads one event per request. A null reply adds nothing and does not stop the loop, so
        /// the list can hold fewer events than slots read.
        /// </summary>
        private void readEvent(int i)
        {
                                    EventInfo e = ComManagement.Instance.SendRequest<EventInfo>(new ReadEvent((UInt16)i));
                                    if (e != null)
                                    {
                                        EventList.Add(e);
                                    }        
        }
        /// <summary>
        /// 读取双考的事件
        /// </summary>
        private void readComboEvent(int i, int count)
        {
            // A single request returns a list of up to count events, which is appended in the
            // order received. A null reply adds nothing.
            List<EventInfo> evls = ComManagement.Instance.SendRequest<List<EventInfo>>(new ReadComboEvent(i, count));
            if (evls != null)
            {
                EventList.AddRange(evls);
            }
        }
        /// <summary>
        /// 加载双考的事件
        /// </summary>
        public bool LoadComboEventList(int position, bool OverLoadFlag)
        {
            // Reads events in blocks of at most 8, starting just below position and moving down.
            // For example, position 20 sends (19, 8), (11, 8) and (3, 4), which covers 20 slots,
            // 19 down to 0. When OverLoadFlag is set the store has wrapped, so the top of the
            // range, from MaxEventCount - 1 down to position, is read next.
            if (!EventLoaded)
            {
                comerror = false;
                if (OverLoadFlag)
                {
                    EventList.Clear();
                    //组合队列
                    int num = position - 1;
                    while (num >= 0)
                    {
                        if (num - 8 >= 0)
                        {
                            readComboEvent(num, 8);
                        }
                        else
                        {
                            readComboEvent(num, num + 1);
                        }
                        num -= 8;
                        if (comerror)
                        {
                            return false;
                        }
                    }

                    // The last block in this range is cut short so it ends at position. For
                    // example, with position 20 and num1 at 25, 25 - 8 = 17 is below 20, so the
                    // count becomes 6. Slots already read in the first loop are not requested
                    // again.
                    int num1 = MaxEventCount - 1;
                    while (num1 >= position)
                    {
                        if (num1 - 8 >= position)
                        {
                            readComboEvent(num1, 8);
                        }
                        else
                        {
                            readComboEvent(num1, num1 - position + 1);
                        }
                        num1 -= 8;
                        if (comerror)
                        {
                            return false;
                        }
                    }

                }
                else
                {
                    int num = position - 1;
                    while (num >= 0)
                    {
                        if (num - 8 >= 0)
                        {
                            readComboEvent(num, 8);
                        }
                        else
                        {
                            readComboEvent(num, num + 1);
                        }
                        num -= 8;
                        if (comerror)
                        {
                            return false;
                        }
                    }
                }
                EventLoaded = true;
            }
            return true;
        }


        /// <summary>
        /// 加载事件：评议不覆盖，ID为从0到position;否则复杂一点
        /// </summary>
        public bool LoadEventList(int position, bool OverLoadFlag)
        {
            // Combo devices use the block reader. The single-event path below is for every other
            // device type.
            if (ServerType.deviceType == DeviceType.COMBO)
            {
                return LoadComboEventList(position, OverLoadFlag);
            }
            if (!EventLoaded)
            {
                if (OverLoadFlag)
                {
                    EventList.Clear();
                    comerror = false;
                    // Reads one slot per request from position - 1 down to 0, then from the top of
                    // the store down to position. After a wrap the list therefore starts with the
                    // slot just below position and runs backwards around the whole store.
                    for (int i = position - 1; i >= 0; i--)
                    {
                        readEvent(i);
                        if (comerror)
                        {
                            return false;
                        }
                    }
                    for (int i = MaxEventCount - 1; i >= position; i--)  //极限情况一下，因为假如有65534个事件之后，总有一个会是0xffff，“u16 startPos = 0xffff;”，
                    {
                        readEvent(i);
                        if (comerror)
                        {
                            return false;
                        }
                    }

                }
                else
                {
                    // Only slots below position are read. EventList is not cleared in this branch;
                    // reConnect is what empties it.
                    for (int i = position - 1; i >= 0; i--)
                    {
                        readEvent(i);
                        if (comerror)
                        {
                            return false;
                        }
                    }
                }
                
                EventLoaded = true;
            }
            return true;
        }
        /// <summary>
        /// Adds ten generated employees, named 测试1 to 测试10, with card strings 10000 to 10009, keyed
        /// by CardId. If a key is already present, Add throws.
        /// </summary>
        public void initTesting()
        {
            for (int i = 0; i < 10; i++)
            {
                PrivilegeInfo e = new EmployeeManagement().GenerateDataInfo();
                e.Name = string.Format("测试{0}", i + 1);
                e.CardIDString = string.Format("1000{0}", i);
                e.SingleCard = false;
                Employees.Add(e.CardId, e);
            }
        }

        /// <summary>
        /// Built by the static initializer through the private constructor, so every caller shares
        /// this one cache and its single Messenger registration.
        /// </summary>
        public static readonly CacheManagement Instance = new CacheManagement();

    }


}
