using System;

namespace SysaniaCommon
{
    /// <summary>
    /// An error to report to the user; the program goes on.
    /// </summary>
    public class SysaniaExceptionNotExit : Exception
    {
        public SysaniaExceptionNotExit(string message) : base(message)
        {
        }
    }
}
