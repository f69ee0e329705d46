/*
 * Builds three delete commands that share one pattern. Each takes a record, rejects null with
 * ArgumentNullException, sets its own command type (0x40 privilege, 0x41 time group, 0x42
 * privilege group) and sends the record's one-byte serial ID as the whole payload. The ID is also
 * kept so RequestName can name the deleted record. Replies are read as acknowledgements.
 */
using System;

namespace ZalteTia.DataInfo.Package.OuputPackage
{
    public class DeletePrivilegeInfo : OutPutCmdAckPackage
    {
        byte sid;
        public DeletePrivilegeInfo(PrivilegeInfo info)
        {
            if (info == null)
            {
                throw new ArgumentNullException("人员数据为空");
            }
            PackageType = 0X40;
            PackageData = new byte[] { info.Sid };
            sid = info.Sid;
        }
        /// <summary>
        /// Only the privilege delete overrides packageTimeout, with 25000. The other two commands
        /// keep the base value.
        /// </summary>
        public override int packageTimeout
        {
            get
            {
                return 25000;
            }
        }
        public override string RequestName
        {
            get
            {
                return "删除权限:"+sid;
            }
        }
    }
    public class DeleteTimeGroup : OutPutCmdAckPackage
    {
        byte GroupId;
        public DeleteTimeGroup(TimeGroup info)
        {
            if (info == null)
            {
                throw new ArgumentNullException("时段数据为空");
            }
            PackageType = 0X41;
            // Time groups expose their ID as lowercase sid, while privilege records and groups use
            // Sid.
            PackageData = new byte[] { info.sid };
            GroupId = info.sid;
        }
        public override string RequestName
        {
            get
            {
                return "删除时段组:"+GroupId;
            }
        }
    }
    public class DeletePrivilegeGroup : OutPutCmdAckPackage
    {
        byte sid;
        public DeletePrivilegeGroup(PrivilegeGroup info)
        {
            if (info == null)
            {
                throw new ArgumentNullException("多卡组数据为空");
            }
            PackageType = 0X42;
            PackageData = new byte[] { info.Sid };
            sid = info.Sid;
        }
        public override string RequestName
        {
            get
            {
                return "删除组合权限:"+sid;
            }
        }
    }
}
