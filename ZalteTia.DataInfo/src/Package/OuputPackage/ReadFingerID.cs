/*
 * Sends command 10 with no data and waits up to 61000. It stores a FingerResult only when the
 * reply type is 137 and the reply carries exactly two payload bytes; any other reply leaves
 * resultData unset.
 */
namespace ZalteTia.DataInfo.Package.OuputPackage;

public class ReadFingerID : OutputPackageBase
{
    public ReadFingerID() => PackageType = 10;

    public override int packageTimeout => 61000;

    protected override void doHandleResult(byte dataType, byte[] data)
    {
        if (dataType == 137 && data != null && data.Length == 2)
            resultData = new FingerResult(data);
    }

    public override string RequestName => "远程采集指纹:";
}
