/*
 * Creates new time groups for the cache in CacheManagement.Instance.TimeGroupList. getNewSid finds
 * the lowest unused sid, and GenerateDataInfo fills a new group with default periods.
 */
using System;
using System.Linq;

namespace ZalteTia.DataInfo
{
    public   class TimeGroupManagement : DataManagement<TimeGroup>
    {
        private int getNewSid()
        {
            int pri = 0;
            // Sorted by sid, the first position whose sid differs from the running count is a gap.
            // With sids 0, 1, 2 the result is 3, and with 0, 2 it is 1.
            foreach (TimeGroup group in CacheManagement.Instance.TimeGroupList.Values.OrderBy<TimeGroup, byte>(info => info.sid))
            {
                if (group.sid != pri)
                {
                    return pri;
                }
                pri ++;
            }
            return pri;
        }
        
        public override TimeGroup GenerateDataInfo()
        {
            TimeGroup group = null;
            int sid = getNewSid();
            // Returns null when no ID below CacheManagement.MaxTimeGroup is free.
            if (sid >= 0 && sid < CacheManagement.MaxTimeGroup)
            {
                group = new TimeGroup();

                group.sid = (byte)sid;

                // Defaults are 09:00-12:00 and 13:00-17:00 for the first two periods. The third
                // and fourth periods start and end at 00:00.
                group.Starttime1 = DateTime.Parse("2016/3/17 09:00:00");
                group.Endtime1 = DateTime.Parse("2016/3/17 12:00:00");

                group.Starttime2 = DateTime.Parse("2016/3/17 13:00:00");
                group.Endtime2 = DateTime.Parse("2016/3/17 17:00:00");

                group.Starttime3 = DateTime.Parse("2016/3/17 00:00:00");
                group.Endtime3 = DateTime.Parse("2016/3/17 00:00:00");

                group.Starttime4 = DateTime.Parse("2016/3/17 00:00:00");
                group.Endtime4 = DateTime.Parse("2016/3/17 00:00:00");

            }
            return group;
           
        }
    }
}
