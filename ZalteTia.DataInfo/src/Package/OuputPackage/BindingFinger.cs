/*
 * Builds command 40, whose two data bytes are the finger ID and then the person ID. The finger
 * assignment is not sent to the device; it is kept only to build the readable request name.
 */
using System;
using SysaniaCommon;
namespace ZalteTia.DataInfo.Package.OuputPackage
{
  public class BindingFinger : OutPutCmdAckPackage
  {
    private byte fingerID;
    private byte cardid;
    private FingerAssign assign;

    public BindingFinger(byte fingerId, byte cardid, FingerAssign assign)
    {
      this.PackageType = 40;
      this.PackageData = new byte[2];
      this.fingerID = fingerId;
      this.cardid = cardid;
      this.assign = assign;
      this.PackageData[0] = fingerId;
      this.PackageData[1] = cardid;
    }

    public override string RequestName => string.Format("新增指纹,人员ID：{0},指纹ID：{1},手指：{2}", this.cardid, this.fingerID, EnumToString.GetName(this.assign));
  }
}
