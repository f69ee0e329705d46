/*
 * Builds command 0x49, which deletes one finger of one person. The person ID goes in byte 0 and
 * the finger number is shifted into the high nibble of byte 1, so finger 10 becomes 0xA0. Only
 * numbers 0-15 fit in that nibble.
 */
namespace ZalteTia.DataInfo.Package.OuputPackage
{
    public class DeleteComboFingerID : OutPutCmdAckPackage
    {
        int fingerId;
        int personId;
        public DeleteComboFingerID(byte fingerID,byte personID)
        {
            PackageType = 0x49;
            PackageData = new byte[2];
            PackageData[0] = personID; //cardid
            PackageData[1] = (byte)(fingerID<<4);
            fingerId = fingerID;
            personId = personID;
            //指纹索引人员ID1-depend on device
            //手指：1-10
        }
        public override string RequestName
        {
            get
            {
                return string.Format("删除指纹ID,人员ID{0},手指：{1}", personId, fingerId);
            }
        }
    }
}
