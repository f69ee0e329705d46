/*
 * Static helpers for the device's byte formats: big-endian 32-bit IDs, passwords as four bytes of
 * hex digit pairs padded with 'f', and times as six BCD bytes. The read and write helpers are
 * meant to be used as pairs.
 */
using System;
using ZalteTia.DataInfo.Package.OuputPackage;

namespace ZalteTia.DataInfo
{
    public class CommonHandler
    {
        /// <summary>
        /// Big-endian: for example, 0x01020304 becomes {0x01, 0x02, 0x03, 0x04}.
        /// </summary>
        public static Byte[] UIntToByteArray(uint id)
        {
            byte[] idB = new byte[4];
            idB[3] = (byte)((id & 0xff));
            idB[2] = (byte)((id >> 8) & 0xff);
            idB[1] = (byte)((id >> 16) & 0xff);
            idB[0] = (byte)((id >> 24) & 0xff);
            return idB;
        }
        /// <summary>
        /// 前面超过4字节的自动去掉，0xffffffff默认成0
        /// </summary>
        public static UInt32 ByteArrayToUInt(byte[] data, int startIndex)
        {
            // Returns 0 for a null array, an array shorter than 4 bytes, or a start too near the
            // end to hold 4 bytes.
            if (data == null || data.Length < 4 || startIndex > data.Length - 4)
            {
                return 0;
            }
            uint newid = (((uint)data[startIndex]) << 24) + (((uint)data[startIndex + 1]) << 16)
                + (((uint)data[startIndex + 2])<<8) + (((uint)data[startIndex + 3]));
            // All four bytes 0xff, the fill pattern for an empty slot, read as 0.
            if (newid == 0xffffffff)
            {
                newid = 0;
            }
            return newid; 
        }

        public static byte[] passwordTobyteArray(string password)
        {
            byte[] data = new byte[4];
            if (password == null)
            {
                password = "";
            }
            // The password is padded to 8 hex digits with 'f' and read as pairs; for example,
            // "1234" becomes {0x12, 0x34, 0xff, 0xff}. Characters past the eighth are ignored, and
            // non-hex characters make byte.Parse throw.
            password = password.PadRight(8, 'f');
            data[0] = byte.Parse(password.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
            data[1] = byte.Parse(password.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
            data[2] = byte.Parse(password.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
            data[3] = byte.Parse(password.Substring(6, 2), System.Globalization.NumberStyles.HexNumber);
            return data;
        }

        public static string byteArrayToPassword(byte[] data,int startIndex = 0)
        {
            if (data != null && data.Length >= startIndex + 5)
            {
                // The four password bytes must follow a 0xa4 marker byte. Each 'f' digit becomes a
                // space before trimming, so {0xa4, 0x12, 0x34, 0xff, 0xff} gives "1234".
                if (data[startIndex] != 0xa4)
                {
                    return string.Empty;
                }
                return string.Format("{0}{1}{2}{3}", data[startIndex + 1].ToString("x2"), data[startIndex + 2].ToString("x2"), data[startIndex + 3].ToString("x2"), data[startIndex + 4].ToString("x2")).Replace('f', ' ').Trim();
            }
            return string.Empty;
        }

        public static string byteArrayToPasswordWithNoflag(byte[] data, int startIndex = 0)
        {
            if (data != null && data.Length >= startIndex + 4)
            {
                // Same decoding as byteArrayToPassword but without the marker: four bytes read
                // from startIndex.
                return string.Format("{0}{1}{2}{3}", data[startIndex].ToString("x2"), data[startIndex + 1].ToString("x2"), data[startIndex + 2].ToString("x2"), data[startIndex + 3].ToString("x2")).Replace('f', ' ').Trim();
            }
            return string.Empty;
        }

        public static DateTime readDateTime(byte[] data, int startIndex = 0)
        {
            DateTime res;
            string t;
            if (data.Length >= startIndex + 6)
            {
                // Each byte is printed in hex, so a BCD byte 0x45 gives the text "45". Bytes that
                // are not valid BCD, such as 0xff, produce text that ParseExact rejects, and the
                // result is MinValue.
                t = string.Format("20{0}-{1}-{2} {3}:{4}:{5}", data[startIndex].ToString("X").PadLeft(2, '0'), data[startIndex + 1].ToString("X").PadLeft(2, '0'), data[startIndex + 2].ToString("X").PadLeft(2, '0'), data[startIndex + 3].ToString("X").PadLeft(2, '0'), data[startIndex + 4].ToString("X").PadLeft(2, '0'), data[startIndex + 5].ToString("X").PadLeft(2, '0'));
                try
                {
                    res = DateTime.ParseExact(t, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                }
                catch
                {
                    res = DateTime.MinValue;
                }
            }
            else
            {
                return DateTime.MinValue;
            }
            return res; 
        }

        public static void setDateTime(DateTime time, byte[] data, int startIndex = 0)
        {
            if (data.Length >= startIndex + 6)
            {
                
                if (time != DateTime.MinValue)
                {
                    // The decimal value's text is parsed as hex, which yields BCD; for example,
                    // minute 45 becomes 0x45. The year is stored as its offset from 2000.
                    data[startIndex] = byte.Parse((time.Year - 2000).ToString(), System.Globalization.NumberStyles.HexNumber);
                    data[startIndex + 1] = byte.Parse(time.Month .ToString(), System.Globalization.NumberStyles.HexNumber);
                    data[startIndex + 2] = byte.Parse(time.Day.ToString(), System.Globalization.NumberStyles.HexNumber);
                    data[startIndex + 3] = byte.Parse(time.Hour.ToString(), System.Globalization.NumberStyles.HexNumber);
                    data[startIndex + 4] = byte.Parse(time.Minute.ToString(), System.Globalization.NumberStyles.HexNumber);
                    data[startIndex + 5] = byte.Parse(time.Second.ToString(), System.Globalization.NumberStyles.HexNumber);

                }
                else
                {
                    // MinValue is written as six 0xff bytes, which readDateTime turns back into
                    // MinValue.
                    data[startIndex] = 0xff;
                    data[startIndex + 1] = 0xff;
                    data[startIndex + 2] = 0xff;
                    data[startIndex + 3] = 0xff;
                    data[startIndex + 4] = 0xff;
                    data[startIndex + 5] = 0xff;
                }
            }
        }
        /// <summary>
        /// BCD值转换成整数
        /// </summary>
        public static byte BCDToByte(byte data)
        {
            byte res;
            // The BCD byte's hex text is read as a decimal number; for example, 0x45 gives 45.
            // Values above 0x60 return 0, and a non-BCD digit such as in 0x1A fails the parse and
            // also returns 0.
            if (data <= 0x60)
            {
                try
                {
                    res = byte.Parse(data.ToString("X"));
                }
                catch
                {
                    res = 0;
                }
            }
            else
            {
                return 0;
            }
            return res;
        }

        public static byte ByteToBCD(byte data)
        {
            // The reverse of BCDToByte: 45 becomes 0x45. Inputs above decimal 60 return 0, which
            // cannot be told apart from an input of 0.
            if (data <= 60)
            {
                return  byte.Parse(data.ToString(),System.Globalization.NumberStyles.HexNumber);
            }
            else
            {
                return 0;
            }
        }
    }
}
