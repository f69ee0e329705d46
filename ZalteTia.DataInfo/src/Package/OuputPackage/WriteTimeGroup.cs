/*
 * Sends a time group with command 0x22. The group serializes itself with generateFrameData and its
 * SrcData becomes the payload, while its sid is kept for RequestName. A null group throws
 * ArgumentNullException.
 */
using System;

namespace ZalteTia.DataInfo.Package.OuputPackage
{
    public class WriteTimeGroup : OutPutCmdAckPackage
    {
        byte sid;
        public WriteTimeGroup(TimeGroup info)
        {
            if (info == null)
            {
                throw new ArgumentNullException("时段组数据为空");
            }
            PackageType = 0x22;
            info.generateFrameData();
            PackageData = info.SrcData;
            sid = info.sid;
        }
        public override string RequestName
        {
            get
            {
                return "下发时段组:"+sid;
            }
        }
    }
}
