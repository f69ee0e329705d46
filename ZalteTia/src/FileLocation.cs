/*
 * Static properties map record categories to subfolders of the application's execution path,
 * creating a folder when it is missing and then returning its full path. Callers can write files
 * to the returned path without checking for the folder first. Every getter follows the same check,
 * create, return sequence.
 */
using SysaniaCommon;
using System.IO;

namespace ZalteTia
{
    public class FileLocation
    {
        /// <summary>
        /// Read once when the class is initialized, so later changes to
        /// ApplicationFilePath.excutePath do not reach these paths.
        /// </summary>
        private static readonly string ExecutePath = ApplicationFilePath.excutePath;

        /// <summary>
        /// 事件记录文件夹
        /// </summary>
        public static string EventPath
        {
            get
            {
                // Directory.CreateDirectory also succeeds when the folder already exists, so a
                // folder created by another caller between this check and the create call does not
                // raise an error.
                if (!Directory.Exists(Path.Combine(ExecutePath, "事件记录")))
                {
                    Directory.CreateDirectory(Path.Combine(ExecutePath, "事件记录"));
                }
                return Path.Combine(ExecutePath, "事件记录");
            }
        }

        /// <summary>
        /// 人员记录文件夹
        /// </summary>
        public static string EmployeePath
        {
            get
            {
                if (!Directory.Exists(Path.Combine(ExecutePath, "人员记录")))
                {
                    Directory.CreateDirectory(Path.Combine(ExecutePath, "人员记录"));
                }
                return Path.Combine(ExecutePath, "人员记录");
            }
        }

        /// <summary>
        /// 多卡组记录文件夹
        /// </summary>
        public static string PriGroupPath
        {
            get
            {
                if (!Directory.Exists(Path.Combine(ExecutePath, "多卡组记录")))
                {
                    Directory.CreateDirectory(Path.Combine(ExecutePath, "多卡组记录"));
                }
                return Path.Combine(ExecutePath, "多卡组记录");
            }
        }

        /// <summary>
        /// Uses the same pattern for the time-period group folder.
        /// </summary>
        public static string TimeGroupPath
        {
            get
            {
                if (!Directory.Exists(Path.Combine(ExecutePath, "时段组记录")))
                {
                    Directory.CreateDirectory(Path.Combine(ExecutePath, "时段组记录"));
                }
                return Path.Combine(ExecutePath, "时段组记录");
            }
        }
    }
}
