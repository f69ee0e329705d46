/*
 * Builds the password, clock and password-check commands. WritePublicPassword (0x23) and
 * WriteAdminPassword (0x26) fill an eight-byte frame: a marker at byte 0, the encoded password at
 * 1-4, zeros at 5-6 and a checksum at 7. An empty password sends 0xFF in bytes 1-4 with marker 0.
 * WriteDeviceTime sends the local clock. ValidAdminPassword checks a password and records the
 * device type from the reply.
 */
using System;
namespace ZalteTia.DataInfo.Package.OuputPackage
{
    public class WritePublicPassword : OutPutCmdAckPackage
    {

        public WritePublicPassword(string password)
        {
            PackageType = 0x23;
            PackageData = new byte[8];
            if (!string.IsNullOrEmpty(password))
            {
                PackageData[0] = 0xa4;
                Array.Copy(CommonHandler.passwordTobyteArray(password),0,PackageData,1,4);
            }
            else
            {
                Array.Copy(new byte[4]{0Xff,0xff,0xff,0xff},0,PackageData,1,4);
            }
            // Computed last, after bytes 0-6 are final.
            PackageData[7] = getCheckSum();
        }
        private byte  getCheckSum()
        {
            byte pre = 0;
            // Sums bytes 0-6 in a wrapping byte, then inverts the bits. Example: 0xA4 plus 0x01,
            // 0x02, 0x03, 0x04 sums to 0xAE, and ~0xAE is 0x51.
            for (int i = 0; i < 7; i++)
            {
                pre += PackageData[i];
            }
            return (byte)(~pre);
        }
        public override string RequestName
        {

            get
            {
                return "下发公共密码";
            }
        }
    }
    public class WriteAdminPassword : OutPutCmdAckPackage
    {
        public WriteAdminPassword(string  password)
        {
            PackageType = 0X26;
            PackageData = new byte[8];
            if (!string.IsNullOrEmpty(password))
            {
                PackageData[0] = 0xa5;
                Array.Copy(CommonHandler.passwordTobyteArray(password), 0, PackageData, 1, 4);
            }
            else
            {
                Array.Copy(new byte[4] { 0Xff, 0xff, 0xff, 0xff }, 0, PackageData, 1, 4);
            }
            // Same checksum rule as the public password frame, over bytes 0-6 with marker 0xA5.
            PackageData[7] = getCheckSum();
        }
        private byte getCheckSum()
        {
            byte pre = 0;
            for (int i = 0; i < 7; i++)
            {
                pre += PackageData[i];
            }
            return (byte)(~pre);
        }
        public override string RequestName
        {
            get
            {
                return "下发管理员密码";
            }
        }
    }

    public class WriteDeviceTime : OutPutCmdAckPackage
    {
        public WriteDeviceTime()
        {
            PackageType = 0x25;
            //yy-mm-dd
            PackageData = new byte[6];
            CommonHandler.setDateTime(DateTime.Now, PackageData, 0);
        }
        /// <summary>
        /// Empty override: no reply sets the result here.
        /// </summary>
        protected override void doHandleResult(byte dataType, byte[] data)
        {

        }
        public override string RequestName
        {
            get
            {
                return "同步时间";
            }
        }
    }
    public class ValidAdminPassword : OutputPackageBase
    {
        public ValidAdminPassword(string password)
        {
            PackageType = 0X27;
            PackageData = CommonHandler.passwordTobyteArray(password);
        }
        protected override void doHandleResult(byte dataType, byte[] data)
        {
            // Only reply types 0xB1-0xB3 count as success. The type byte is cast to DeviceType and
            // stored in ServerType.deviceType, which decides how later reads such as
            // ReadPrivilege, ReadEvent and ReadComboGroup parse their replies.
            if (dataType > 0xb0 && dataType < 0xb4)
            {
                ServerType.deviceType  = (DeviceType)dataType;
                resultData = true;
            }
            else
            {
                resultData = false;
            }
        }
        public override string RequestName
        {
            get
            {
                return "验证管理员密码";
            }
        }
    }
}
