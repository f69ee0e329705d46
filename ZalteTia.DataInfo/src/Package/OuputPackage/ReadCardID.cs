/*
 * Requests a remote card read with command 0x09 and a 10000 timeout. It accepts only a five-byte
 * 0x88 reply and turns bytes 1-4 into an unsigned number, returned as a decimal string. Any other
 * reply leaves the result unset.
 */
namespace ZalteTia.DataInfo.Package.OuputPackage
{
    public class ReadCardID : OutputPackageBase
    {
        public ReadCardID()
        {
            PackageType = 0x09;
        }
        public override int packageTimeout
        {
            get
            {
                return 10000;
            }
        }

        protected override void doHandleResult(byte dataType, byte[] data)
        {
            if (dataType == 0x88 &&data!=null && data.Length == 5)
            {
                resultData = CommonHandler.ByteArrayToUInt(data, 1).ToString();
            }
        }
        public override string RequestName
        {
            get
            {
                return "远程读取卡号:";
            }
        }
    }
}
