/*
 * Creates combo privilege groups, taking each new group's Sid from the inherited getNewSid.
 */
namespace ZalteTia.DataInfo
{
    public class ComboPriGroupManagement : PriGroupManagement
    {
        public override PrivilegeGroup GenerateDataInfo()
        {
            return new ComboPrivileGroup()
            {
                Sid = getNewSid()
            };
        }
    }
}
