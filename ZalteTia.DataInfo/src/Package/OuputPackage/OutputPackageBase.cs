/*
 * Frames outgoing commands and parses device replies. generateFrameData lays out a frame as header
 * 0xA5, a length byte, the command type, the data, and then the checksum. handleResult accepts a
 * reply only if it starts with 0x5A, its checksum matches and its length byte is consistent; it
 * then passes the type byte and payload to doHandleResult, which subclasses override to set
 * resultData. A malformed reply throws, while a null or too-short reply is ignored.
 */
using System;
using SysaniaCommon;

namespace ZalteTia.DataInfo.Package.OuputPackage
{
    public abstract class OutputPackageBase : PackageBase
    {
        public object resultData { get; protected set; }

        public abstract string RequestName { get; }

        protected bool havePackageData
        {
            get
            {
                if (this.PackageData != null && this.PackageData.Length != 0)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Base reply wait of 3000; commands that take longer override it.
        /// </summary>
        public virtual int packageTimeout => 3000;

        public byte[] generateFrameData()
        {
            int length = 4;
            if (this.havePackageData)
                length += this.PackageData.Length;
            byte[] srcData = new byte[length];
            srcData[0] = 165;
            if (this.havePackageData)
            {
                // The length byte counts the type byte plus the data bytes; a frame with no data
                // gets 1.
                srcData[1] = (byte) (this.PackageData.Length + 1);
                Array.Copy(this.PackageData, 0, srcData, 3, this.PackageData.Length);
            }
            else
                srcData[1] = 1;
            srcData[2] = this.PackageType;
            // Example: DeleteFingerID(5) gives A5 02 48 05, and 0xA5+0x02+0x48+0x05 = 0xF4, so the
            // full frame is A5 02 48 05 F4.
            srcData[length - 1] = this.checkSum(srcData);
            return srcData;
        }

        /// <summary>
        /// Sums every byte except the last, wrapping modulo 256 in byte arithmetic; the same rule
        /// is used to build and to check frames.
        /// </summary>
        private byte checkSum(byte[] data)
        {
            byte num = 0;
            for (int index = 0; index < data.Length - 1; ++index)
                num += data[index];
            return num;
        }

        /// <summary>
        /// Total length is the length byte plus three: the header, the length byte itself and the
        /// checksum.
        /// </summary>
        private bool checkFrameLength(byte[] data) => data[1] == data.Length - 3;

        public void handleResult(byte[] data)
        {
            if (data != null)
                Logger.Debug(string.Format("接收信息：{0}", BitConverter.ToString(data).Replace("-", " ")));
            // The smallest valid reply is 4 bytes: header, length, type and checksum.
            if (data == null || data.Length <= 3)
                return;
            if (data[0] == 90 && this.checkSum(data) == data[data.Length - 1] && this.checkFrameLength(data))
            {
                byte dataType = data[2];
                byte[] payload = null;
                // A 4-byte reply has no payload, so doHandleResult gets null data.
                if (data.Length > 4)
                {
                    payload = new byte[data.Length - 4];
                    Array.Copy(data, 3, payload, 0, data.Length - 4);
                }
                this.doHandleResult(dataType, payload);
            }
            else
                throw new SysaniaExceptionNotExit(string.Format("通讯出错,{0}失败", this.RequestName));
        }

        protected virtual void doHandleResult(byte dataType, byte[] data)
        {
        }
    }
}
