/*
 * Reads one privilege record by serial ID with command 0x02. It accepts a 65-byte 0x81 reply that
 * echoes the ID in byte 0 and has 0xA2 in byte 1, the same frame
 * FingerPrivilegeInfo.generateFrameData writes. The record class is chosen from
 * ServerType.deviceType and filled by its own parseData, so a fingerprint record gets its finger
 * slots from bytes 44-53.
 */
namespace ZalteTia.DataInfo.Package.OuputPackage
{
    public class ReadPrivilege : OutputPackageBase
    {
        byte sid;
        /// <summary>
        /// 向集线器请求权限
        /// </summary>
        /// <param name="priID">要获取的权限的编号ID</param>
        public ReadPrivilege(byte priID)
        {
            PackageType = 0X02;
            PackageData = new byte[1];
            PackageData[0] = priID;
            sid = priID;
        }

        protected override void doHandleResult(byte dataType, byte[] data)
        {
            if (dataType == 0x81 && data != null && data.Length == 65
                  && data[0] == sid && data[1] == 0xa2)
            {
                PrivilegeInfo information = null;
                // The record type depends on the device type: FINGER, IC, else COMBO.
                if (ServerType.deviceType==DeviceType .FINGER  )
                {
                    information = new FingerPrivilegeInfo();
                }
                else if (ServerType.deviceType == DeviceType.IC)
                {
                    information = new PrivilegeInfo();
                }
                else
                {
                    information = new ComboPrivilegeInfo();
                }

                information.parseData(data);
                resultData = information;
            }
        }
        public override string RequestName
        {
            get
            {
                return "读取权限:" + sid;
            }
        }
    }
}
