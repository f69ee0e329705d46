/*
 * Builds command 41 with the person ID first, then the finger ID shifted into the high nibble. For
 * example, finger 3 gives a second byte of 0x30; only the finger ID's low four bits survive the
 * byte cast.
 */
namespace ZalteTia.DataInfo.Package.OuputPackage
{
  public class WriteFingerID : OutPutCmdAckPackage
  {
    private int fingerId;
    private int personId;

    public WriteFingerID(byte fingerID, byte personID)
    {
      this.PackageType = 41;
      this.PackageData = new byte[2];
      this.PackageData[0] = personID;
      this.PackageData[1] = (byte) (fingerID << 4);
      this.fingerId = fingerID;
      this.personId = personID;
    }

    public override string RequestName => string.Format("下载指纹ID,人员ID{0},手指：{1}", this.personId, this.fingerId);
  }
}
