/*
 * Builds command 67 with no data; the reply wait is 300000 for COMBO devices, otherwise 10000.
 */
namespace ZalteTia.DataInfo.Package.OuputPackage
{
  public class DeleteAllEvent : OutPutCmdAckPackage
  {
    public DeleteAllEvent() => this.PackageType = 67;

    public override int packageTimeout => ServerType.deviceType == DeviceType.COMBO ? 300000 : 10000;

    public override string RequestName => "清除事件记录";
  }
}
