/*
 * Stores each reply's type byte, cast to CmdAck, as the result and ignores the reply data.
 */
namespace ZalteTia.DataInfo.Package.OuputPackage
{
    public abstract class OutPutCmdAckPackage : OutputPackageBase
    {
        

        protected override void doHandleResult(byte dataType, byte[] data)
        {
            resultData = (CmdAck)dataType;
        }
    }
}
