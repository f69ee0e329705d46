/*
 * Reads one group by serial ID with command 0x0D. A 0x8C reply must be 89 bytes, echo the ID in
 * byte 0 and carry 0xA8 in byte 1 before it is parsed as NCardGroupInfo. Otherwise the result
 * stays unset.
 */
namespace ZalteTia.DataInfo.Package.OuputPackage
{
    public class ReadNCardGroup : OutPutCmdAckPackage
    {
       public  byte sid;
        public ReadNCardGroup(byte sid)
        {
            PackageType = 0X0D;
            this.sid = sid;
            PackageData = new byte[]{sid};
        }

        protected override void doHandleResult(byte dataType, byte[] data)
        {
            if (dataType==0X8c&&data !=null && data.Length == 89&& data[0]== sid&&data[1]==0xA8 )
            {
                resultData = new NCardGroupInfo(data );
            }
        }
        public override string RequestName
        {
            get
            {
                return "获取任意组合权限:" + sid;
            }
        }
    }
}
