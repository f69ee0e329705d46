/*
 * Abstract base for device records that subclasses add, edit, delete and compare, plus a checksum
 * over the raw frame SrcData.
 */
using System;
using ZalteTia.DataInfo.Package.OuputPackage;

namespace ZalteTia.DataInfo
{
    /// <summary>
    /// 用来将对象转换成ComBase用的Package包，进行网络传输。
    /// </summary>
    [Serializable]
    public abstract class ReadWriteDataInfo:InfoBase
    {
        public abstract bool Add();
        public abstract bool Edit();
        public abstract bool delete();
        public abstract bool Compare(ReadWriteDataInfo a);

        public virtual void generateFrameData()
        {
        }

        /// <summary>
        /// Adds the bytes from start up to, but not including, the last one, wrapping at 256, and
        /// returns the complement. For {2,0x10,0x20,x} this gives ~0x30 = 0xCF. A null frame, or
        /// one of two bytes or fewer, gives 0.
        /// </summary>
        public byte getCheckSum(int start = 1)
        {
            byte chk = 0;
            if (this.SrcData != null && this.SrcData.Length > 2)
            {
                for (int w = start; w < this.SrcData.Length - 1; w++)
                {
                    chk += this.SrcData[w];
                }
                return (byte)(~chk);
            }
            return 0;
        }
    }
}
