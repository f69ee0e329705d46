/*
 * Makes Chinese text drawable in PDF export by mapping every typeface request to one family and
 * serving the first Chinese font file it finds.
 */
using System;
using System.IO;
using PdfSharp.Fonts;

namespace ZalteTia.Common
{
    /// <summary>
    /// 导出PDF用的中文字体：取 Windows 字体目录下的中文字体文件。
    /// PDFsharp 不支持 .ttc 字体集（宋体 simsun.ttc、微软雅黑 msyh.ttc），所以只用单个 .ttf 的字体。
    /// </summary>
    internal class ChineseFontResolver : IFontResolver
    {
        public const string FamilyName = "ZalteTiaChinese";

        private static readonly string[] fontFiles = { "simhei.ttf", "simkai.ttf", "simfang.ttf", "Deng.ttf" };
        private static bool registered;

        /// <summary>
        /// 第一次导出前设置一次
        /// </summary>
        public static void Register()
        {
            if (!registered)
            {
                GlobalFontSettings.FontResolver = new ChineseFontResolver();
                // The flag keeps later exports from replacing the global resolver again.
                registered = true;
            }
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            // Every family, bold or italic, resolves to the same face, so styles are drawn plain.
            return new FontResolverInfo(FamilyName);
        }

        public byte[] GetFont(string faceName)
        {
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.Fonts);
            // The array order sets the preference: the first file that exists is used. If none
            // exists, the exception goes to the caller.
            foreach (string file in fontFiles)
            {
                string path = Path.Combine(folder, file);
                if (File.Exists(path))
                {
                    return File.ReadAllBytes(path);
                }
            }
            throw new FileNotFoundException("没有找到中文字体（黑体、楷体、仿宋或等线）");
        }
    }
}
