/*
 * Builds command 69 with no data and raises the reply wait to 300000 from the 3000 base.
 */
namespace ZalteTia.DataInfo.Package.OuputPackage
{
  public class DeleteAllTimeGroup : OutPutCmdAckPackage
  {
    public DeleteAllTimeGroup() => this.PackageType = 69;

    public override int packageTimeout => 300000;

    public override string RequestName => "删除所有时段组";
  }
}
