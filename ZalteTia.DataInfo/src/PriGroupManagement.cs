/*
 * Manages privilege groups held in CacheManagement.Instance.PriGroupList. It tests membership by
 * card ID, collects every cached group a card belongs to, and creates new groups with the lowest
 * free serial ID.
 */
using System.Collections.Generic;
using System.Linq;

namespace ZalteTia.DataInfo
{
    public class PriGroupManagement : DataManagement<PrivilegeGroup>
    {
        /// <summary>
        /// 判断一张卡是否在指定的多卡组里面
        /// </summary>
        public bool CardInGroup(int cardID, PrivilegeGroup group)
        {
            if (group!=null )
            {
                // Matches on each member's CardId, so an empty group never matches.
                foreach (PrivilegeInfo info in group.EmployeeList )
                {
                    if (info.CardId == cardID)
                    {
                        return true;
                    }
                }

            }
            return false;
        }
        /// <summary>
        /// 获取该卡所在的多卡组
        /// </summary>
        public void getGroupByCardId(int cardid, IList<PrivilegeGroup> groupList)
        {
            if (groupList != null)
            {
                // The caller's list is cleared first, so it ends up holding only this card's
                // groups. A null list is left alone.
                groupList.Clear();
                foreach (PrivilegeGroup group in CacheManagement.Instance.PriGroupList)
                {
                    if (CardInGroup( cardid, group))
                    {
                        groupList.Add(group);
                    }
                }
            }
        }
        protected byte getNewSid()
        {
            byte pri = 0;
            // Walks the groups sorted by Sid and returns the first gap. Example: IDs 0, 1, 3 give
            // 2, and IDs 0, 1, 2 give 3.
            foreach (PrivilegeGroup group in CacheManagement.Instance.PriGroupList.OrderBy<PrivilegeGroup, byte>(info => info.Sid))
            {
                if (group.Sid != pri)
                {
                    return pri;
                }
                pri++;
            }
            return pri;
        }
        public override PrivilegeGroup GenerateDataInfo()
        {
            return new PrivilegeGroup() { Sid=getNewSid()};
        }
    }
}
