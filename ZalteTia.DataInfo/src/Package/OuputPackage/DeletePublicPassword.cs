/*
 * Builds command 70 with no data, so its frame is four bytes long.
 */
namespace ZalteTia.DataInfo.Package.OuputPackage
{
  public class DeletePublicPassword : OutPutCmdAckPackage
  {
    public DeletePublicPassword() => this.PackageType = 70;

    public override string RequestName => "删除公共密码";
  }
}
