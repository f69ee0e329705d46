/*
 * Requests the device clock with command 0x07. For a 0x86 reply it decodes a date and time from
 * the start of the data, and other replies leave the result unset.
 */
namespace ZalteTia.DataInfo.Package.OuputPackage
{
    public class ReadDeviceTime : OutputPackageBase
    {
        public ReadDeviceTime()
        {
            PackageType = 0X07;
        }

        protected override void doHandleResult(byte dataType, byte[] data)
        {
            if (dataType == 0x86)
            {
                resultData = CommonHandler.readDateTime(data, 0);
            }
        }
        public override string RequestName
        {
            get
            {
                return "读取设备时间";
            }
        }
    }
}
