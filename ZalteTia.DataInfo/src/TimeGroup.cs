/*
 * Models a time group of up to four daily windows, each a start and end time of day, under a
 * one-byte sid. The byte-array constructor parses a 33-byte frame and generateFrameData builds
 * one. Each window is stored as a 0xb3 marker followed by start and end hour, minute and second
 * through the BCD helpers. Times are compared only by time of day, moved onto DefaultTime's day by
 * removeDate. CheckGroupValid checks window order, Add, Edit and delete update TimeGroupList after
 * a Success reply, and IsUsing looks for cached employees or privilege groups that refer to the
 * sid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ZalteTia.DataInfo
{
    [Serializable()]
    public class TimeGroup : ReadWriteDataInfo
    {
        /// <summary>
        /// Sid 255 marks the unrestricted group: new instances start with it, SidInfo and ToString
        /// show it as unrestricted, and Add caches it without a device write.
        /// </summary>
        readonly byte ValidGroupId = 255;

        /// <summary>
        /// Reference day onto which removeDate and GenerateDate place every time, so that only the
        /// time of day matters; DefaultTicks is its midnight in ticks, the zero point
        /// verifyFunction measures from.
        /// </summary>
        readonly DateTime DefaultTime = DateTime.Parse("2016/3/19 00:00:00");
        readonly long DefaultTicks = DateTime.Parse("2016/3/19 00:00:00").Ticks;

        public TimeGroup()
        {
            sid = ValidGroupId;
        }

        #region 属性
        public byte sid { get; set; }

        /// <summary>
        /// 1-based number for display; the byte cast wraps sid 255 to 0, a value SidInfo never
        /// shows because it handles 255 first.
        /// </summary>
        public byte SidShow
        {
            get
            {
                return (byte)(sid + 1);
            }
        }

        public string SidInfo
        {
            get
            {
                if (sid == ValidGroupId)
                {
                    return "无限制";
                }
                return string.Format("时段组{0}", SidShow);
            }
        }


        #endregion

        #region 构造函数

        /// <summary>
        /// Reads sid at 0, then four 7-byte slots starting at 2, 9, 16 and 23, so the array needs
        /// at least 30 bytes. A slot is read only when its first byte is 0xb3. Otherwise its start
        /// and end keep default(DateTime), both at midnight, so IsValid reports that window as
        /// unused.
        /// </summary>
        public TimeGroup(byte[] data)
        {
            sid = data[0];
            if (data[2] == 0xb3)
            {
                Starttime1 = GenerateDate(data, 3);
                Endtime1 = GenerateDate(data, 6);
            }
            if (data[9] == 0xb3)
            {
                Starttime2 = GenerateDate(data, 10);
                Endtime2 = GenerateDate(data, 13);
            }
            if (data[16] == 0xb3)
            {
                Starttime3 = GenerateDate(data, 17);
                Endtime3 = GenerateDate(data, 20);
            }
            if (data[23] == 0xb3)
            {
                Starttime4 = GenerateDate(data, 24);
                Endtime4 = GenerateDate(data, 27);
            }
        }

        /// <summary>
        /// Adds hour, minute and second from three consecutive bytes, each passed through
        /// BCDToByte, to the reference day, so the result never carries another date.
        /// </summary>
        private DateTime GenerateDate(byte[] data, int startIndex)
        {
            DateTime ret = DefaultTime;
            ret = ret.AddHours(CommonHandler.BCDToByte(data[startIndex]));
            ret = ret.AddMinutes(CommonHandler.BCDToByte(data[startIndex + 1]));
            return ret.AddSeconds(CommonHandler.BCDToByte(data[startIndex + 2]));
        }

        #endregion

        #region ReadWriteDataInfo 成员

        /// <summary>
        /// Equal when sid and all eight times match by time of day; dates and fractions of a second
        /// are dropped through removeDate.
        /// </summary>
        public override bool Compare(ReadWriteDataInfo a)
        {
            TimeGroup info = a as TimeGroup;
            if (info != null && info.sid == sid && removeDate(info.Starttime1) == removeDate(Starttime1) &&
                removeDate(info.Starttime2) == removeDate(Starttime2) &&
                removeDate(info.Starttime3) == removeDate(Starttime3) &&
                removeDate(info.Starttime4) == removeDate(Starttime4) &&
                removeDate(info.Endtime1) == removeDate(Endtime1) &&
                removeDate(info.Endtime2) == removeDate(Endtime2) &&
                removeDate(info.Endtime3) == removeDate(Endtime3) &&
                removeDate(info.Endtime4) == removeDate(Endtime4))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Identity is the sid alone, and GetHashCode hashes the same sid, so groups that compare
        /// equal share a hash code.
        /// </summary>
        public override bool Equals(Object obj)
        {
            if (obj is TimeGroup)
            {
                if ((obj as TimeGroup).sid == sid)
                {
                    return true;
                }

                return false;
            }

            return false;
        }

        public static bool operator ==(TimeGroup a, TimeGroup b)
        {
            if (Object.ReferenceEquals(a, b))
            {
                return true;
            }

            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }

            return a.sid == b.sid;
        }

        public static bool operator !=(TimeGroup a, TimeGroup b)
        {
            return !(a == b);
        }

        public override int GetHashCode()
        {
            return sid.GetHashCode();
        }

        #endregion

        /// <summary>
        /// Lists each valid window on its own line under a header line. A restricted group with no
        /// valid window gets a single notice instead, and sid 255 is shown as valid all day.
        /// </summary>
        public override string ToString()
        {
            if (sid != ValidGroupId)
            {
                StringBuilder str = new StringBuilder();
                str.Append(string.IsNullOrEmpty(Group1Info) ? string.Empty : Group1Info + Environment.NewLine);
                str.Append(string.IsNullOrEmpty(Group2Info) ? string.Empty : Group2Info + Environment.NewLine);
                str.Append(string.IsNullOrEmpty(Group3Info) ? string.Empty : Group3Info + Environment.NewLine);
                str.Append(string.IsNullOrEmpty(Group4Info) ? string.Empty : Group4Info + Environment.NewLine);
                // An empty builder here means all four GroupNInfo strings were empty, that is, no
                // window is valid.
                if (string.IsNullOrEmpty(str.ToString()))
                {
                    str.Append("该时段组,没有有效的时段");
                }
                else
                {
                    str.Insert(0, "以下时段有效：" + Environment.NewLine);
                }
                return str.ToString();
            }
            return "全天有效";
        }

        /// <summary>
        /// 时间段1的开始时间
        /// </summary>
        public DateTime Starttime1 { get; set; }
        /// <summary>
        /// 时间段1的结束时间
        /// </summary>
        public DateTime Endtime1 { get; set; }
        /// <summary>
        /// 时间段2的开始时间
        /// </summary>
        public DateTime Starttime2 { get; set; }
        /// <summary>
        /// 时间段2的结束时间
        /// </summary>
        public DateTime Endtime2 { get; set; }
        /// <summary>
        /// 时间段3的开始时间
        /// </summary>
        public DateTime Starttime3 { get; set; }
        /// <summary>
        /// 时间段3的结束时间
        /// </summary>
        public DateTime Endtime3 { get; set; }
        /// <summary>
        /// 时间段4的开始时间
        /// </summary>
        public DateTime Starttime4 { get; set; }
        /// <summary>
        /// 时间段4的结束时间
        /// </summary>
        public DateTime Endtime4 { get; set; }

        /// <summary>
        /// 是否存在有效组
        /// </summary>
        public bool HaveValidGroup
        {
            get
            {
                return Group1Valid || Group2Valid || Group3Valid || Group4Valid;
            }
        }

        /// <summary>
        /// 组1是否有效
        /// </summary>
        public bool Group1Valid
        {
            get
            {
                return IsValid(Starttime1, Endtime1);
            }
        }

        /// <summary>
        /// 组2是否有效
        /// </summary>
        public bool Group2Valid
        {
            get
            {
                return IsValid(Starttime2, Endtime2);
            }
        }

        /// <summary>
        /// 组3是否有效
        /// </summary>
        public bool Group3Valid
        {
            get
            {
                return IsValid(Starttime3, Endtime3);
            }
        }

        /// <summary>
        /// 组4是否有效
        /// </summary>
        public bool Group4Valid
        {
            get
            {
                return IsValid(Starttime4, Endtime4);
            }
        }

        /// <summary>
        /// 时间段1的信息
        /// </summary>
        public string Group1Info
        {
            get
            {
                return getTimeGroupString(Starttime1, Endtime1);
            }
        }

        /// <summary>
        /// 时间段2的信息
        /// </summary>
        public string Group2Info
        {
            get
            {
                return getTimeGroupString(Starttime2, Endtime2);
            }
        }

        /// <summary>
        /// 时间段3的信息
        /// </summary>
        public string Group3Info
        {
            get
            {
                return getTimeGroupString(Starttime3, Endtime3);
            }
        }

        /// <summary>
        /// 时间段4的信息
        /// </summary>
        public string Group4Info
        {
            get
            {
                return getTimeGroupString(Starttime4, Endtime4);
            }
        }

        /// <summary>
        /// 去掉日期信息
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        private DateTime removeDate(DateTime dt)
        {
            // Rebuilds the time of day on the reference day, dropping the date and any fraction of
            // a second; 14:05:09 on any day becomes 14:05:09 on DefaultTime's day.
            return DateTime.Parse(string.Format("2016/3/19 {0}:{1}:{2}", dt.Hour, dt.Minute, dt.Second));
        }

        /// <summary>
        /// Needs the end strictly later by time of day: 08:00-12:00 is valid, 12:00-12:00 is not,
        /// and 22:00-02:00 is not because a window cannot run past midnight. An unset slot, with
        /// both times at midnight, is invalid.
        /// </summary>
        private bool IsValid(DateTime st, DateTime end)
        {
            var stv = removeDate(st);
            if (removeDate(end).Ticks > stv.Ticks)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Formats as start-end in HH:mm:ss, for example 08:30:00-12:00:00; an invalid window gives
        /// an empty string, which ToString skips.
        /// </summary>
        private string getTimeGroupString(DateTime startTime, DateTime endTime)
        {
            if (IsValid(startTime, endTime))
            {
                return string.Format("{0}-{1}", startTime.ToString("HH:mm:ss"), endTime.ToString("HH:mm:ss"));
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Builds the 33-byte frame the byte-array constructor reads. With no valid window only sid
        /// is written, and bytes 1 and 32 stay 0. Otherwise byte 1 is 0xa3, each valid window gets
        /// its 0xb3 marker and six BCD bytes, invalid windows stay all zero, and the checksum goes
        /// last at index 32.
        /// </summary>
        public override void generateFrameData()
        {
            SrcData = new byte[33];
            SrcData[0] = sid;
            if (HaveValidGroup)
            {
                SrcData[1] = 0xa3;
                if (Group1Valid)
                {
                    SrcData[2] = 0xb3;
                    SrcData[3] = CommonHandler.ByteToBCD((byte)Starttime1.Hour);
                    SrcData[4] = CommonHandler.ByteToBCD((byte)Starttime1.Minute);
                    SrcData[5] = CommonHandler.ByteToBCD((byte)Starttime1.Second);
                    SrcData[6] = CommonHandler.ByteToBCD((byte)Endtime1.Hour);
                    SrcData[7] = CommonHandler.ByteToBCD((byte)Endtime1.Minute);
                    SrcData[8] = CommonHandler.ByteToBCD((byte)Endtime1.Second);
                }
                if (Group2Valid)
                {
                    SrcData[9] = 0xb3;
                    SrcData[10] = CommonHandler.ByteToBCD((byte)Starttime2.Hour);
                    SrcData[11] = CommonHandler.ByteToBCD((byte)Starttime2.Minute);
                    SrcData[12] = CommonHandler.ByteToBCD((byte)Starttime2.Second);
                    SrcData[13] = CommonHandler.ByteToBCD((byte)Endtime2.Hour);
                    SrcData[14] = CommonHandler.ByteToBCD((byte)Endtime2.Minute);
                    SrcData[15] = CommonHandler.ByteToBCD((byte)Endtime2.Second);
                }
                if (Group3Valid)
                {
                    SrcData[16] = 0xb3;
                    SrcData[17] = CommonHandler.ByteToBCD((byte)Starttime3.Hour);
                    SrcData[18] = CommonHandler.ByteToBCD((byte)Starttime3.Minute);
                    SrcData[19] = CommonHandler.ByteToBCD((byte)Starttime3.Second);
                    SrcData[20] = CommonHandler.ByteToBCD((byte)Endtime3.Hour);
                    SrcData[21] = CommonHandler.ByteToBCD((byte)Endtime3.Minute);
                    SrcData[22] = CommonHandler.ByteToBCD((byte)Endtime3.Second);
                }
                if (Group4Valid)
                {
                    SrcData[23] = 0xb3;
                    SrcData[24] = CommonHandler.ByteToBCD((byte)Starttime4.Hour);
                    SrcData[25] = CommonHandler.ByteToBCD((byte)Starttime4.Minute);
                    SrcData[26] = CommonHandler.ByteToBCD((byte)Starttime4.Second);
                    SrcData[27] = CommonHandler.ByteToBCD((byte)Endtime4.Hour);
                    SrcData[28] = CommonHandler.ByteToBCD((byte)Endtime4.Minute);
                    SrcData[29] = CommonHandler.ByteToBCD((byte)Endtime4.Second);
                }
                SrcData[32] = getCheckSum(1);
            }
        }

        /// <summary>
        /// Works on offsets in ticks from reference midnight, in one array where index 2k is the
        /// start and 2k+1 the end of window k+1. At the first problem it stops and sets error to
        /// the 1-based window number. errorType is true when a window ends at or before its start,
        /// and false when a window starts before an earlier window's most recent non-midnight end.
        /// </summary>
        private bool verifyFunction(ref int error, ref bool errorType)
        {
            bool ret = true;
            error = 1;
            errorType = false;

            long[] values = { removeDate(Starttime1).Ticks - DefaultTicks,removeDate(Endtime1).Ticks - DefaultTicks,
                                     removeDate(Starttime2).Ticks - DefaultTicks,removeDate(Endtime2).Ticks - DefaultTicks,
                                     removeDate(Starttime3).Ticks - DefaultTicks,removeDate(Endtime3).Ticks - DefaultTicks,
                                     removeDate(Starttime4).Ticks - DefaultTicks,removeDate(Endtime4).Ticks - DefaultTicks
                                     };

            for (int i = 1; i < values.Length; i++)
            {
                // Odd indices are ends: an end not after its start is an error unless both are at
                // midnight, which marks an unused window; for example, i = 3 with both values 0 is
                // skipped.
                if (values[i] <= values[i - 1] && (i % 2) > 0)
                {
                    if (values[i] <= 0 && values[i - 1] <= 0)
                    {
                        continue;
                    }
                    errorType = true;
                    error = error + i / 2;
                    ret = false;
                    break;
                }
                else if (i >= 2 && (i % 2) == 0)
                {
                    // Even indices from 2 are the starts of windows 2 to 4, checked only when the
                    // window is used. With window 1 at 08:00-12:00 and window 2 starting at 11:00,
                    // getLastEnd(values, 2) returns 1, 11 hours is below 12, so error becomes 1 +
                    // 2/2 = 2. A start equal to the previous end passes.
                    if ((values[i] > 0) || (values[i + 1] > 0))
                    {
                        int j = getLastEnd(values, i);
                        if (j > 0 && values[i] < values[j])
                        {
                            error = error + i / 2;
                            ret = false;
                            errorType = false;
                            break;
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Searches downward from j - 1 for the nearest end index with an offset above 0, skipping
        /// ends at midnight; returns -1 when none is found.
        /// </summary>
        private int getLastEnd(long[] values, int j)
        {
            int ret = -1;
            for (int i = j - 1; i > 0; i--)
            {
                if ((i % 2) != 0 && values[i] > 0)
                {
                    ret = i;
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns an empty string when the windows pass, otherwise a message naming the first
        /// failing window. A group with no valid window fails before the ordering check runs.
        /// </summary>
        public string CheckGroupValid()
        {
            if (!HaveValidGroup)
            {
                return "没有时段是有效的";
            }

            int error = 0;
            bool errorType = false;
            if (!verifyFunction(ref error, ref errorType))
            {
                if (errorType)
                {
                    return string.Format("时段{0},起始时间大于或等于结束时间", error);
                }
                return string.Format("时段{0},起始时间小于前一段的结束时间", error);
            }
            return string.Empty;
        }

        /// <summary>
        /// For sid 255, ack keeps its Success default, so the group is cached without being sent;
        /// any other sid is written first and cached only on Success.
        /// </summary>
        public override bool Add()
        {
            bool ret = false;
            CmdAck ack = CmdAck.Success;
            if (sid != ValidGroupId)
            {
                ack = ComManagement.Instance.SendRequest<CmdAck>(new DataInfo.Package.OuputPackage.WriteTimeGroup(this));
            }
            if (ack == CmdAck.Success)
            {
                CacheManagement.Instance.TimeGroupList.Add(sid, this);
                ret = true;
            }
            return ret;
        }
        public override bool Edit()
        {
            bool ret = false;
            if (ComManagement.Instance.SendRequest<CmdAck>(new DataInfo.Package.OuputPackage.WriteTimeGroup(this)) == CmdAck.Success)
            {
                CacheManagement.Instance.TimeGroupList[sid] = this;
                ret = true;
            }
            return ret;
        }
        /// <summary>
        /// Returns the cache removal result, so a device delete for a sid that is not cached
        /// returns false.
        /// </summary>
        public override bool delete()
        {
            bool ret = false;
            if (ComManagement.Instance.SendRequest<CmdAck>(new DataInfo.Package.OuputPackage.DeleteTimeGroup(this)) == CmdAck.Success)
            {
                ret = CacheManagement.Instance.TimeGroupList.Remove(sid);
            }

            return ret;
        }

        /// <summary>
        /// 当前时段组是否正在使用，指用户或组正在使用
        /// </summary>
        public bool IsUsing
        {
            // Scans cached employees, then cached privilege groups, for the same timeGroup byte
            // and returns at the first match; the windows themselves play no part.
            get
            {
                foreach (var item in CacheManagement.Instance.Employees.Values)
                {
                    if (item.timeGroup == sid)
                    {
                        return true;
                    }
                }

                foreach (var item in CacheManagement.Instance.PriGroupList)
                {
                    if (item.timeGroup == sid)
                    {
                        return true;
                    }
                }

                return false;
            }
        }
    }
}
