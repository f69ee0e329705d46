/*
 * Builds command 36 from a PrivilegeGroup, calling generateFrameData before taking its SrcData as
 * the payload. A null group throws ArgumentNullException.
 */
using System;
namespace ZalteTia.DataInfo.Package.OuputPackage
{
  public class WritePrivilegeGroup : OutPutCmdAckPackage
  {
    public WritePrivilegeGroup(
      PrivilegeGroup info)
    {
      if (info == null)
        throw new ArgumentNullException("多卡组数据为空");
      this.PackageType = 36;
      info.generateFrameData();
      this.PackageData = info.SrcData;
    }

    public override string RequestName => "下发组合权限";
  }
}
