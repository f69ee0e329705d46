/*
 * Builds command 33 from a PrivilegeInfo, calling generateFrameData before taking its SrcData as
 * the payload. The Sid is kept only for the request name, and a null info throws.
 */
using System;
namespace ZalteTia.DataInfo.Package.OuputPackage
{
  public class WritePrivilege : OutPutCmdAckPackage
  {
    private byte sid;

    public WritePrivilege(PrivilegeInfo info)
    {
      if (info == null)
        throw new ArgumentNullException("人员数据为空");
      this.PackageType = 33;
      info.generateFrameData();
      this.PackageData = info.SrcData;
      this.sid = info.Sid;
    }

    public override string RequestName => "下发权限:" + this.sid.ToString();
  }
}
