/*
 * Sends command 0x4B with a one-byte payload holding the group serial ID, and keeps that ID for
 * RequestName.
 */
namespace ZalteTia.DataInfo.Package.OuputPackage
{
    public class DeleteNGroup : OutPutCmdAckPackage
    {
        byte sid = 0;
       public  DeleteNGroup(byte sid)
        {
            PackageType = 0x4b;
            this.sid = sid;
            PackageData = new byte[] { sid };
        }
        public override string RequestName
        {
            get
            {
                return "删除任意组合权限："+sid;
            }
        }
    }
}
