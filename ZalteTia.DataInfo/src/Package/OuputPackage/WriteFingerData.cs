using System;

namespace ZalteTia.DataInfo.Package.OuputPackage
{
    public class WriteFingerData : OutPutCmdAckPackage
    {
        byte blockIndex;
        public WriteFingerData(byte blockIndex,byte [] data)
        {
            PackageType = 0x30;
            PackageData = new byte[129];
            PackageData[0] = blockIndex;
             // The template is expected to be at least 128 bytes, and only the first 128 are
             // copied after the block index.
             Array.Copy(data ,0,PackageData,1,128);
            this.blockIndex = blockIndex;
        }
        public override string RequestName
        {
            get
            {
                return "下发指纹数据:"+blockIndex;
            }
        }
    }
}
