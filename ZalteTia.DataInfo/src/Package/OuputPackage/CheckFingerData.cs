/*
 * Builds command 0x4C, which queries one finger of one person. Byte 0 is the person ID and byte 1
 * holds the finger number in its high four bits, so finger 3 is sent as 0x30. The reply is read as
 * an acknowledgement.
 */
namespace ZalteTia.DataInfo.Package.OuputPackage
{
    public class CheckFingerData: OutPutCmdAckPackage
    {
        int fingerId;
        int personId;
        public CheckFingerData(byte fingerID,byte personID)
        {
            PackageType = 0x4C;
            PackageData = new byte[2];
            PackageData[0] = personID; //cardid
            PackageData[1] =(byte) (fingerID << 4);
            fingerId = fingerID;
            personId = personID;
            //指纹索引人员ID1-depend on device
            //手指：1-10
        }
        public override string RequestName
        {
            get
            {
                return string.Format("查询指纹,人员ID{0},手指：{1}",  personId , fingerId);
            }
        }
    }
}
