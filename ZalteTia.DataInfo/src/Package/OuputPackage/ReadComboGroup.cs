/*
 * Reads one group with command 0x05, sending the group ID as the payload. A 0x84 reply is accepted
 * only when it is 33 bytes, echoes the ID in byte 0 and has 0xA6 in byte 1. ServerType.deviceType
 * then decides whether it becomes a ComboPrivileGroup or a plain PrivilegeGroup, so that type must
 * be set beforehand, for example by ValidAdminPassword.
 */
namespace ZalteTia.DataInfo.Package.OuputPackage
{
    public class ReadComboGroup : OutputPackageBase
    {
        byte GroupId;
        public ReadComboGroup(byte groupID)
        {
            PackageType = 0x05;
            PackageData = new byte[1];
            PackageData[0] = groupID;
            GroupId = groupID;
        }
        protected override void doHandleResult(byte dataType, byte[] data)
        {
            if (dataType == 0x84 && data != null && data.Length == 33 && data[0] == GroupId
                  && data[1] == 0xa6)
            {
                if (ServerType.deviceType == DeviceType.COMBO)
                {

                    //组合权限
                    resultData = new ComboPrivileGroup(data);

                }
                else
                {
                    resultData = new PrivilegeGroup(data);
                }
            }
        }
        public override string RequestName
        {
            get
            {
                return "读取组合权限:" + GroupId;
            }
        }
    }
}
