/*
 * Fetches one block of a newly captured fingerprint template with command 0x0B, sending the block
 * index as the payload. The result is a fresh 128-byte copy of the bytes after the echoed index. A
 * reply of another type, index or length leaves the result unset.
 */
using System;

namespace ZalteTia.DataInfo.Package.OuputPackage
{
    public class ReadFingerData : OutputPackageBase
    {
        byte blockIndex;
        public ReadFingerData(byte blockIndex)
        {
            PackageType = 0x0b;
            PackageData = new byte[1];
            PackageData[0] = blockIndex;
            this.blockIndex = blockIndex;
        }
        protected override void doHandleResult(byte dataType, byte[] data)
        {
            // The reply must echo the block index and carry 128 bytes of template after it.
            if (dataType == 0x8a && data != null && data[0] == blockIndex && data.Length == 129)
            {
                //获取指纹
                byte[] templateBlock = new byte[128];
                Array.Copy(data, 1, templateBlock, 0, 128);
                resultData = templateBlock;
            }
            
        }
        public override string RequestName
        {
            get
            {
                return "读取新采集的指纹特征:"+blockIndex;
            }
        }
    }
}
