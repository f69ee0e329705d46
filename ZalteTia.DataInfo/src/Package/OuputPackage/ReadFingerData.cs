using System;

namespace ZalteTia.DataInfo.Package.OuputPackage
{
    public class ReadFingerData : OutputPackageBase
    {
        byte sid;
        public ReadFingerData(byte sid)
        {
            PackageType = 0x0b;
            PackageData = new byte[1];
            PackageData[0] = sid;
            this.sid = sid;
        }
        protected override void doHandleResut(byte dataType, byte[] data)
        {
            // The reply must echo the sid and carry 128 bytes of template after it.
            if (dataType == 0x8a && data != null && data[0] == sid && data.Length == 129)
            {
                //获取指纹
                byte[] tdzpData = new byte[128];
                Array.Copy(data, 1, tdzpData, 0, 128);
                resultData = tdzpData;
            }
            
        }
        public override string RequestName
        {
            get
            {
                return "读取新采集的指纹特征:"+sid;
            }
        }
    }
}
