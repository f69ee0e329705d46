/*
 * Builds command 72 with one data byte, the given ID, so the frame's length byte is 2.
 */
namespace ZalteTia.DataInfo.Package.OuputPackage
{
  public class DeleteFingerID : OutPutCmdAckPackage
  {
    public DeleteFingerID(
      byte id)
    {
      this.PackageType = 72;
      this.PackageData = new byte[1];
      this.PackageData[0] = id;
    }

    public override string RequestName => "取消绑定指纹";
  }
}
