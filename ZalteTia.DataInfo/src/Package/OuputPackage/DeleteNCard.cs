/*
 * Sends command 0x4A without setting PackageData, and reads the reply as an acknowledgement.
 */
namespace ZalteTia.DataInfo.Package.OuputPackage
{
    public class DeleteNCard : OutPutCmdAckPackage
    {
       public DeleteNCard()
        {
            PackageType = 0x4a;
        }
       public override string RequestName
       {
           get
           {
               return "删除N+1权限";
           }
       }
    }
}
