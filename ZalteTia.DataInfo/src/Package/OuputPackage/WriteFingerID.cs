namespace ZalteTia.DataInfo.Package.OuputPackage
{
  public class WriteFingerID : OutPutCmdAckPackage
  {
    private int sid;
    private int PERSONid;

    public WriteFingerID(byte fingerID, byte personID)
    {
      this.PackageType = (byte) 41;
      this.PackageData = new byte[2];
      // Payload order is person ID first, then the shifted finger ID.
      this.PackageData[0] = personID;
      // The finger ID sits in the high nibble, e.g. 3 becomes 0x30; values of 16 or more lose
      // their high bits.
      this.PackageData[1] = (byte) ((uint) fingerID << 4);
      this.sid = (int) fingerID;
      this.PERSONid = (int) personID;
    }

    public override string RequestName => string.Format("下载指纹ID,人员ID{0},手指：{1}", (object) this.PERSONid, (object) this.sid);
  }
}
