/*
 * Holds the captions of the application's menus and menu items as Chinese string constants. Blank
 * lines group them into access control, system settings, file tools and help.
 */
using System;

namespace ZalteTia.ViewModel
{
    /// <summary>
    /// The members are const, so their values are compiled into every referencing assembly, and
    /// changing a caption means rebuilding those callers. All members are static constants, so the
    /// class is never instantiated for them.
    /// </summary>
    public class MenuNames
    {
        public const string UserManagement = "用户管理";

        public const string AccessSystem = "门禁管理";
        public const string EmployeeManagement = "人员管理";
        public const string BindingID = "绑定人员";
        public const string ComboModel = "设置组合模式";
        public const string ComboPrivilegeGroup = "固定组合开门";
        public const string NCard = "设置N+1开门";
        public const string NCardGroup = "任意组合开门";
        public const string ComboCardPrivilegeGroup = "设置卡号组合开门";
        public const string ComboFingerPrivilegeGroup = "设置指纹组合开门";
        public const string EditTimeGroup = "时段组管理";
        public const string EditPassword = "修改公用密码";
        public const string EditAdminPassword = "修改管理员密码";
        public const string GetEventList = "读取门禁记录";
        public const string DeleteRecord = "清空事件记录";
        public const string DownloadData = "导入权限数据";
        public const string SaveData = "导出权限数据";

        public const string SystemSetting = "系统设置";
        public const string BasicSetting = "基本设置";

        public const string FilesList = "防护舱文件管理";
        public const string VoiceSetting = "烧写文件";
        public const string FilesListView = "文件管理";
        public const string BurningVoice = "烧写语音";
        public const string BurningNewVoice = "烧写新版语音";
        public const string LedSetting = "烧写Led数据";
        public const string UpgradeFirmware = "固件升级";
        public const string EditExpandOutput = "编辑自定义扩展输出";

        public const string Help = "帮助";
        public const string Instruction = "使用说明";
        public const string Version = "关于版本";
    }
}
