/*
 * Builds command 42 by calling the NCardInfo's generateFrameData and then sending its SrcData as
 * the payload. A null info throws ArgumentNullException.
 */
using System;
namespace ZalteTia.DataInfo.Package.OuputPackage
{
  public class WriteNCard : OutPutCmdAckPackage
  {
    public WriteNCard(NCardInfo info)
    {
      if (info == null)
        throw new ArgumentNullException("人员数据为空");
      this.PackageType = 42;
      info.generateFrameData();
      this.PackageData = info.SrcData;
    }

    public override string RequestName => "下发N+1权限";
  }
}
