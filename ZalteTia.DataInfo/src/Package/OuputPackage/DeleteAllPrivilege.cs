/*
 * Builds command 68 with no data and raises the reply wait to 300000 from the 3000 base.
 */
namespace ZalteTia.DataInfo.Package.OuputPackage
{
  public class DeleteAllPrivilege : OutPutCmdAckPackage
  {
    public DeleteAllPrivilege() => this.PackageType = 68;

    public override int packageTimeout => 300000;

    public override string RequestName => "删除所有权限";
  }
}
