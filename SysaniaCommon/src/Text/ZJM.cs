using System.Text;

namespace SysaniaCommon.Text
{
    /// <summary>
    /// Pinyin initials (助记码) of Chinese characters, from their GB2312 position: the first-level
    /// characters are ordered by pinyin, so each initial covers one range of codes.
    /// </summary>
    public static class ZJM
    {
        private static readonly int[] starts = { 45217, 45253, 45761, 46318, 46826, 47010, 47297, 47614, 48119, 49062, 49324, 49896, 50371, 50614, 50622, 50906, 51387, 51446, 52218, 52698, 52980, 53689, 54481, 55290 };
        private const string initials = "ABCDEFGHJKLMNOPQRSTWXYZ";
        private static Encoding gb2312;

        /// <summary>
        /// Each first-level Chinese character becomes its initial letter; every other character is kept.
        /// </summary>
        public static string HZToPYSimple(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            if (gb2312 == null)
            {
                Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
                gb2312 = Encoding.GetEncoding("GB2312");
            }
            StringBuilder sb = new StringBuilder();
            foreach (char c in text)
            {
                sb.Append(initial(c));
            }
            return sb.ToString();
        }

        private static char initial(char c)
        {
            if (c < 0x80)
            {
                return c;
            }
            byte[] bytes = gb2312.GetBytes(c.ToString());
            if (bytes.Length == 2)
            {
                int code = bytes[0] * 256 + bytes[1];
                for (int i = 0; i < initials.Length; i++)
                {
                    if (code >= starts[i] && code < starts[i + 1])
                    {
                        return initials[i];
                    }
                }
            }
            return c;
        }
    }
}
