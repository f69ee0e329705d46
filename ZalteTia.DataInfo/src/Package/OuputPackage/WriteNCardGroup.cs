/*
 * Sends a group record with command 0x2B. The record serializes itself with generateFrameData
 * before its SrcData is taken as the payload, so that call must come first. A null record throws
 * before anything is set.
 */
using System;

namespace ZalteTia.DataInfo.Package.OuputPackage
{
    public class WriteNCardGroup : OutPutCmdAckPackage
    {
        public WriteNCardGroup(NCardGroupInfo info)
        {
            if (info == null)
            {
                throw new ArgumentNullException("数据为空");
            }
            PackageType = 0X2B;
            sid = info.sid;
            info.generateFrameData();
            PackageData = info.SrcData;
        }
        /// <summary>
        /// 序列号
        /// </summary>
        public byte sid { get; set; }
        public override string RequestName
        {
            get
            {
                return "下发任意组合权限";
            }
        }
    }
}
