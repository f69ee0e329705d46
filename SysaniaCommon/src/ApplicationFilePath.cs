using System;

namespace SysaniaCommon
{
    public static class ApplicationFilePath
    {
        /// <summary>
        /// The folder the program runs from; settings, the log and the program's data folders lie here.
        /// </summary>
        public static string excutePath => AppContext.BaseDirectory;
    }
}
