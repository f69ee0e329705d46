/*
 * Manages multi-card groups. It checks group membership by card ID and creates new groups numbered
 * with the lowest unused sid in the shared group list.
 */
using System.Linq;
using System.Collections.Generic;
namespace ZalteTia.DataInfo
{
    public class NGroupManagement:DataManagement<NCardGroupInfo>
    {
        public bool CardInGroup(int cardID,NCardGroupInfo group)
        {
            if (group != null)
            {
                foreach (ComboPrivilegeInfo personInfo in group.personList)
                {
                    // The member's uint card ID is compared with an int, so a negative cardID
                    // never matches; a null group gives false.
                    if (personInfo.CardId  == cardID)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public void getGroupByCardId(int cardid,IList<NCardGroupInfo> groupList)
        {
            if (groupList != null)
            {
                groupList.Clear();
            }
        }

        protected byte getNewSid()
        {
            byte sid = 0;
            // Walks the sids in ascending order and returns the first gap from 0. E.g. sids 0, 1,
            // 2 give 3, sids 1, 2 give 0, and an empty list gives 0.
            var query = CacheManagement.Instance.nGroupList.OrderBy((info) => info.sid);
            foreach (var info in query)
            {
                if (info.sid != sid)
                {
                    return sid;
                }
                sid++;
            }
            return sid;
        }

        public override NCardGroupInfo GenerateDataInfo()
        {
            // Each new group starts with a card count of 1.
            return new NCardGroupInfo()
            {
                sid = getNewSid(),
                CardsCount = 1,
            };
        }
    }
}
