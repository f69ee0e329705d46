/*
 * Holds a fingerprint user's privilege record and converts it to and from the 65-byte device
 * frame. parseData reads the serial ID from byte 0 and the card ID from byte 6. It reads a
 * length-prefixed UTF-8 name from bytes 7-27, the employee number at 28, the password at 32 and
 * the expiry at 36. The time group is at 42, the single-card flag at 43 and ten finger slots at
 * 44-53. generateFrameData writes the same layout back into SrcData. The fingerIDs slots are what
 * FingerEventInfo resolves a finger through.
 */
using System;
using System.Linq;
using System.Text;
using SysaniaCommon ;
namespace ZalteTia.DataInfo
{
    [Serializable]
    public class FingerPrivilegeInfo : PrivilegeInfo
    {
        public FingerPrivilegeInfo()
        {
            // Always ten slots, one per finger. They stay null until parseData fills them.
            fingerIDs = new Finger[10];
        }
        public bool haveFinger
        {
            get
            {
                // A slot that was never filled (a new holder that parseData has not read) is
                // still null and counts as no print.
                foreach (Finger fingerID in fingerIDs)
                {
                    if (fingerID != null && fingerID.bAssign)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        public Finger [] fingerIDs { get; private  set; }

        //读取指纹信息 10byte
        private void readFingerIds(byte[] data ,int startIndex)
        {
            // Slot i holds finger number i+1 (1-10), paired with the byte at startIndex+i. The
            // data must reach at least startIndex+10 bytes.
            for (int i = 0; i < 10; i++)
            {
                fingerIDs[i] = new Finger((FingerAssign)(i + 1), data[startIndex + i]);
            }
        }
        public override void parseData(byte[] data)
        {
            Sid = data[0];
            timeGroup = data[42];
            //卡号
            CardId = data[6];
            //姓名
            try
            {
                // A name is read only when its length is 1-20 bytes, which keeps it inside bytes
                // 8-27, the 20 bytes CheckName allows.
                if (data[7] > 0 && data[7] <= 20)
                {
                    Name = Encoding.UTF8.GetString(data, 8, data[7]);
                }
                //工号 
                EmployeeID = CommonHandler.ByteArrayToUInt(data, 28);
                //密码
                password = CommonHandler.byteArrayToPasswordWithNoflag(data, 32);
                // Only the value 1 turns on single-card mode.
                SingleCard = data[43] == 1;
                expireTime = CommonHandler.readDateTime(data, 36);
                readFingerIds(data, 44);
            }
            catch
            {

            }
        }
        /// <summary>
        /// 获取手指
        /// </summary>
        /// <param name="fingerId">
        /// 第几根手指
        /// </param>
        public Finger getFingerByFingerId(int fingerId)
        {
            // Returns the first slot whose fingerId equals the argument, or null if none matches.
            foreach (Finger finger in fingerIDs)
            {
                if (finger.fingerId == fingerId)
                {
                    return finger;
                }
            }
            return null;
        }
        public override void generateFrameData()
        {
            // Bytes not written below stay zero, including 2-5 and the unused tail of the name
            // field.
            SrcData = new byte[65];
            SrcData[0] = Sid;
            SrcData[1] = 0xA2;

            SrcData[6] = (byte)CardId;

            if (!string.IsNullOrEmpty(Name))
            {
                byte[] nameData = Encoding.UTF8.GetBytes(Name);
                // This length byte is what parseData reads back from byte 7.
                SrcData[7] = (byte)nameData.Length;
                Array.Copy(nameData, 0, SrcData, 8, nameData.Length);
            }
            Array.Copy(CommonHandler.UIntToByteArray (EmployeeID),0,SrcData,28 ,4);
            Array.Copy(CommonHandler.passwordTobyteArray(password), 0, SrcData, 32, 4);
            CommonHandler.setDateTime(expireTime, SrcData, 36);
            SrcData[42] = timeGroup;
            // Each slot's fingerId goes to bytes 44-53, mirroring readFingerIds.
            for (int index = 0; index < fingerIDs.Count(); index++)
            {
                SrcData[44 + index] = fingerIDs[index].fingerId;
            }
            if (SingleCard)
            {
                // Byte 43 is set only in single-card mode. Otherwise it stays 0 from the fresh
                // array.
                SrcData[43] = 0X01;
            }
            // The checksum goes in byte 64 and is computed after every other byte has been
            // written.
            SrcData[64] = getCheckSum(1);
        }
    }
}
