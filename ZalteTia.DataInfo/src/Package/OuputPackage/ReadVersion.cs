/*
 * Requests the version with command 0x06 and accepts only a two-byte 0x85 reply.
 */
namespace ZalteTia.DataInfo.Package.OuputPackage
{
    public class ReadVersion : OutputPackageBase
    {
        public ReadVersion()
        {
            PackageType = 0x06;
        }
        protected override void doHandleResult(byte dataType, byte[] data)
        {
            if (dataType == 0x85 && data != null && data.Length == 2)
            {
                // Each nibble becomes one hex digit, so bytes 0x12, 0x0A read as "1.2.0.A".
                resultData = string.Format("{0}.{1}.{2}.{3}", (data[0] >> 4).ToString("X"), (data[0] & 0X0F).ToString("X"), (data[1] >> 4).ToString("X"), (data[1] & 0X0F).ToString("X"));
            }
        }
        public override string RequestName
        {
            get
            {
                return "读取版本号";
            }
        }
    }
}
