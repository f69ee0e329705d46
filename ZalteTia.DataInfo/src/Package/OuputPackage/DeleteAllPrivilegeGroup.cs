/*
 * Builds command 71 with no data and raises the reply wait to 300000 from the 3000 base.
 */
namespace ZalteTia.DataInfo.Package.OuputPackage
{
  public class DeleteAllPrivilegeGroup : OutPutCmdAckPackage
  {
    public DeleteAllPrivilegeGroup() => this.PackageType = 71;

    public override int packageTimeout => 300000;

    public override string RequestName => "删除所有组合权限";
  }
}
