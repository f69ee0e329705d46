/*
 * Requests device information with command 0x08. A 0x87 reply becomes ComboDeviceInfo when
 * ServerType.deviceType is COMBO and DeviceInfo otherwise. The data is passed on without a length
 * check here. Other reply types leave the result unset.
 */
namespace ZalteTia.DataInfo.Package.OuputPackage
{
    public class ReadDeviceInfo :OutputPackageBase
    {
        public ReadDeviceInfo()
        {
            PackageType = 0x08;
        }
        protected override void doHandleResult(byte dataType, byte[] data)
        {
            if (dataType ==0x87)
            {
                if (ServerType.deviceType == DeviceType.COMBO)
                {
                    //组合门门禁
                    resultData = new ComboDeviceInfo(data);
                }
                else
                {
                    //系统信息
                    resultData = new DeviceInfo(data);
                }
            }
        }
        public override string RequestName
        {
            get
            {
                return "读取设备信息";
            }
        }
    }
}
