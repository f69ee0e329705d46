/*
 * Input checks with regular expressions. Null fails both checks, and so does empty text, because
 * each pattern needs at least one character. CommonHandler holds the message text for the letters
 * check.
 */
using System.Text.RegularExpressions;

namespace SysaniaCommon
{
    public static class RegexPlus
    {
        /// <summary>
        /// Chinese characters, letters, digits and spaces only.
        /// </summary>
        public static bool checkRegularLetters(string text) => text != null && Regex.IsMatch(text, @"^[\u4e00-\u9fa5A-Za-z0-9 ]+$");

        public static bool checkHexLetterOnly(string text) => text != null && Regex.IsMatch(text, "^[0-9A-Fa-f]+$");
    }

    public static class CommonHandler
    {
        public const string RegularLettersError = "只能输入汉字、字母、数字和空格";
    }
}
