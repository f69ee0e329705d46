/*
 * Reads one time group by ID with command 0x03. The 0x82 reply must be 33 bytes, with 0xA3 in byte
 * 1 and the requested ID in byte 0, before TimeGroup parses it. A reply that does not match leaves
 * the result unset.
 */
namespace ZalteTia.DataInfo.Package.OuputPackage
{
    public class ReadTimeGroup : OutputPackageBase
    {
        byte Sid;
        public ReadTimeGroup(byte groupid)
        {
            PackageType = 0x03;
            PackageData = new byte[1];
            PackageData[0] = groupid;
            Sid = groupid;
        }

        protected override void doHandleResult(byte dataType, byte[] data)
        {
            if (dataType == 0x82 && data != null && data.Length == 33 &&data[1]== 0xA3 && data[0] ==Sid)
            {
                resultData = new TimeGroup(data);
            }
        }
        public override string RequestName
        {
            get
            {
                return string.Format("读取时段组:{0}",Sid);
            }
        }
    }
}
