/*
 * Reads N-card data with command 0x0C and always produces a result. A 0x8B reply is parsed as
 * NCardInfo, and any other reply yields an NCardInfo built from 96 zero bytes.
 */
namespace ZalteTia.DataInfo.Package.OuputPackage
{
    public class ReadNCard : OutPutCmdAckPackage
    {
        public ReadNCard()
        {
            PackageType = 0X0C;

        }
        protected override void doHandleResult(byte dataType, byte[] data)
        {
            if (dataType== 0x8b)
            {
                resultData = new NCardInfo(data);
            }
            else
            {
                resultData = new NCardInfo(new byte[96]);
            }
        }
        public override string RequestName
        {
            get
            {
                return "获取NCard";
            }
        }
    }
}
