/*
 * Reads the shared password with command 0x04. Only an eight-byte 0x83 reply is decoded with
 * CommonHandler.byteArrayToPassword, the same frame size WritePublicPassword sends.
 */
namespace ZalteTia.DataInfo.Package.OuputPackage
{
    public class ReadPublicPassword : OutputPackageBase
    {
        public ReadPublicPassword()
        {
            PackageType = 0x04;
        }

        protected override void doHandleResult(byte dataType, byte[] data)
        {
            if (dataType == 0x83 &&data!=null &&data.Length == 8)
            {
                resultData = CommonHandler.byteArrayToPassword(data, 0);
            }
        }
        public override string RequestName
        {
            get
            {
                return "读取公共密码";
            }
        }
    }
}
