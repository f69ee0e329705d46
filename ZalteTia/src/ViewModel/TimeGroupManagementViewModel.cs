/*
 * Lists time groups from CacheManagement's TimeGroupList dictionary and handles add, edit, delete
 * and import from a .tg file. Add and edit open a TimeGroupEditViewModel dialog, and its
 * MakeChange flag is the command's result. Delete refuses groups that report IsUsing. Import
 * matches each loaded row to a cached group by sid. Identical groups are skipped, differing ones
 * are overwritten after confirmation, and missing ones are added while under the limit. The first
 * failure stops the import, which always ends with a refresh.
 */
using System;
using System.Linq;
using ZalteTia.Common;
using System.Windows;
using ZalteTia.Views;
using System.Windows.Controls;
using System.Windows.Data;
using ZalteTia.DataInfo;
using ZalteTia.Module.Message;

using Convert = System.Convert;
using System.Net.NetworkInformation;
using System.IO;
using UMessageBox = ZalteTia.Module.Message.UserMessageBox;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;

namespace ZalteTia.ViewModel
{
    /// <summary>
    /// 时段管理的视图模型
    /// </summary>
    public class TimeGroupManagementViewModel : SysaniaLocalDataGridWindowViewModelBase<Views.TimeGroupManagement>
    {
        /// <summary>
        /// Used only to create a new, empty time group for the add dialog.
        /// </summary>
        DataInfo.TimeGroupManagement doTimeGroup = new DataInfo.TimeGroupManagement();
        public TimeGroupManagementViewModel()
            : base("时段管理")
        {

        }

        /// <summary>
        /// 获取最大时段数量
        /// </summary>
        public int MaxTimeGroup { get { return CacheManagement.MaxTimeGroup; } }

        #region 命令处理函数
        /// <summary>
        /// 获取当前选中的时段
        /// </summary>
        public TimeGroup CurrentGroup
        {
            get
            {
                return getCurrentItem<TimeGroup>();
            }
        }
        /// <summary>
        /// 增加时段
        /// </summary>
        /// <returns></returns>
        public override bool doAddItem()
        {
            // The cached count is compared with one more than MaxTimeGroup. For example, with
            // MaxTimeGroup 4, the add dialog opens while the cache holds 4 or fewer entries. The
            // cache may also hold sid 255, which the grid hides.
            if (CacheManagement.Instance.TimeGroupList.Count < MaxTimeGroup + 1)
            {
                // A new group goes to the dialog with the second argument true. The result is true
                // only if the dialog reported a change.
                return doShowDialog<TimeGroupEditViewModel>(doTimeGroup.GenerateDataInfo(), true).MakeChange;
            }
            else
            {
                UserMessageBox.Error(string.Format("最多支持{0}个时段组", MaxTimeGroup), "错误");
                return false;
            }
        }
        /// <summary>
        /// 删除时段
        /// </summary>
        /// <returns></returns>
        public override bool doDeleteItem()
        {
            if (CurrentGroup != null)
            {
                if (UserMessageBox.Confirm(string.Format("确定要删除{0}吗？", CurrentGroup.SidInfo), "系统信息"))
                {
                    // This check runs after the user confirms. A group in use is reported with an
                    // info message, and the method returns false.
                    if (CurrentGroup.IsUsing)
                    {
                        UserMessageBox.Info(string.Format("{0}正在使用中，不能删除。", CurrentGroup.SidInfo), "系统信息");
                    }
                    else
                    {
                        // Returns true only when delete succeeds. A failure shows an error and
                        // returns false.
                        if (CurrentGroup.delete())
                        {
                            return true;
                        }
                        else
                        {
                            UserMessageBox.Error("删除失败", "错误");
                        }
                    }
                }
            }
            return false;

        }
        /// <summary>
        /// 编辑时段
        /// </summary>
        /// <returns></returns>
        public override bool doSaveItem()
        {
            if (CurrentGroup != null)
            {
                // Editing passes the selected group itself with the second argument false.
                return doShowDialog<TimeGroupEditViewModel>(CurrentGroup, false).MakeChange;
            }
            return false;
        }
        /// <summary>
        /// 初始化表格列
        /// </summary>
        public override void doInitDataGrid()
        {
            // All columns are OneWay text columns: the group id plus four period summaries from
            // Group1Info to Group4Info.
            MainGrid.Columns.Add(new DataGridTextColumn()
            {
                Header = "时段组",
                Binding = new Binding("SidInfo") { Mode = BindingMode.OneWay }
            });

            MainGrid.Columns.Add(new DataGridTextColumn()
            {
                Header = "时段一",
                Binding = new Binding("Group1Info") { Mode = BindingMode.OneWay }
            });
            MainGrid.Columns.Add(new DataGridTextColumn()
            {
                Header = "时段二",
                Binding = new Binding("Group2Info") { Mode = BindingMode.OneWay }

            });
            MainGrid.Columns.Add(new DataGridTextColumn()
            {
                Header = "时段三",
                Binding = new Binding("Group3Info") { Mode = BindingMode.OneWay }
            });
            MainGrid.Columns.Add(new DataGridTextColumn()
            {
                Header = "时段四",
                Binding = new Binding("Group4Info") { Mode = BindingMode.OneWay }

            });

            base.doInitDataGrid();
        }
        public override void doRefresh()
        {
            // Rebuilds the grid rows from the dictionary's values, whose order is not guaranteed
            // to follow sid.
            _dataList.Clear();
            foreach (var t in CacheManagement.Instance.TimeGroupList.Values)
            {
                // sid 255 is excluded from the grid, so it can never be selected for edit or
                // delete here, and it is not part of the list that doDownloadData writes to the
                // controller.
                if (t.sid != 255)
                {
                    _dataList.Add(t);
                }
            }
        }
        #endregion


        #region "工具栏的操作"

        public override string DataGridTittle
        {
            get { return "时段组"; }
        }

        protected override string FilePath
        {
            get
            {
                // The 时段组 folder under ExecutePath is created on first use. Every read of FilePath
                // checks that it exists.
                if (!System.IO.Directory.Exists(Path.Combine(ExecutePath, "时段组")))
                {
                    System.IO.Directory.CreateDirectory(Path.Combine(ExecutePath, "时段组"));
                }
                return Path.Combine(ExecutePath, "时段组");
            }
        }

        protected override string FileFilter
        {
            get { return "时段组文件 (*.tg)|*.tg"; }
        }

        protected override void doDownloadData(object obj)
        {
            bool isok = true;
            // The waiting dialog is sized to the number of grid rows being imported.
            showWaiting(_dataList.Count);
            foreach(var info in _dataList)
            {
                var ginfo = info as TimeGroup;
                if(ginfo == null)
                {
                    isok = false;
                    break;
                }
                TimeGroup oldinfo = null; 
                // Looks up the cached group by sid. When the sid is not cached, TryGetValue leaves
                // oldinfo null and the row is treated as a new group.
                CacheManagement.Instance.TimeGroupList.TryGetValue(ginfo.sid, out oldinfo);
                if (oldinfo != null)
                {
                    //有该记录
                    if (oldinfo.Compare(ginfo))
                    {
                        //一致直接忽略
                        continue;
                    }
                    else
                    {
                        //不一致的询问用户是否要用文件中的记录覆盖设备中的记录
                        if (confirmInfo(string.Format("文件中的{0}与系统中的{0}不一致，是否用文件中的信息覆盖系统中的信息？", ginfo.SidInfo)))
                        {
                            //修改
                            oldinfo = ginfo;
                            // After the assignment, oldinfo is the file's group, so Edit sends the
                            // file's values for that sid. A false result stops the import.
                            if (!oldinfo.Edit())
                            {
                                isok = false;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    //没有该记录,此时要判断用户是否达到了设备的权限上限
                    if (CacheManagement.Instance.TimeGroupList.Count >= MaxTimeGroup + 1)
                    {
                        // The same one-over-MaxTimeGroup limit as doAddItem applies. It is checked
                        // only for sids not already cached.
                        showErrorMsg("时段组数量已经达到上限，不能增加。");
                        isok = false;
                        break;
                    }
                    //增加
                    if (!ginfo.Add())
                    {
                        isok = false;
                        break;
                    }
                }
            }
            // Always closes the waiting dialog before reporting an error. The refresh below runs
            // even after a failure, so the grid shows whatever was applied.
            closeWaiting();
            if (!isok)
            {
                showErrorMsg("下载过程出现错误，请重试!");
            }
            doStartRefresh();
        }
        #endregion
    }
}
