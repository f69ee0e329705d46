/*
 * Lists the cached door-opening combination groups in a grid and handles add, edit, delete and
 * import from a .pg file. The grid rows are rebuilt from CacheManagement's PriGroupList. Each add
 * or edit opens a PrivilegeGroupEditViewModel dialog, and its MakeChange flag becomes the
 * command's result. During import, doDownloadData walks the loaded rows and matches each one to a
 * cached group. Identical groups are skipped. A differing group is overwritten if the user
 * confirms, and a group not in the cache is added unless MaxGroup is reached. The first failure
 * stops the import.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalteTia.Common;
using System.Windows;
using ZalteTia.Views;
using System.Windows.Controls;
using System.Windows.Data;
using ZalteTia.DataInfo;
using ZalteTia.DataInfo.Package.OuputPackage;
using Convert = System.Convert;
using System.Net.NetworkInformation;
using System.IO;
using System.Windows.Documents;
using ZalteTia.Module.Message;
using UMessageBox = ZalteTia.Module.Message.UserMessageBox;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;

namespace ZalteTia.ViewModel
{
    /// <summary>
    /// 组合管理的视图模型
    /// </summary>
    public class PrivilegeGroupManagementViewModel : SysaniaLocalDataGridWindowViewModelBase<Views.PrivilegeGroupManagement>
    {
        /// <summary>
        /// Used only to create a new, empty group for the add dialog. Its concrete type depends on
        /// the device type.
        /// </summary>
        PriGroupManagement doGroup;
        public PrivilegeGroupManagementViewModel()
            : base("组合开门管理")
        {
            // COMBO devices get ComboPriGroupManagement. Every other device type uses the base
            // PriGroupManagement.
            if (ServerType.deviceType == DeviceType.COMBO)
            {
                doGroup = new ComboPriGroupManagement();
            }
            else
            {
                doGroup = new PriGroupManagement();
            }
        }

        #region 命令处理函数
        /// <summary>
        /// 获取当前选中的组合
        /// </summary>
        public PrivilegeGroup CurrentGroup
        {
            get
            {
                // Re-read from the grid selection on every access, so each use of CurrentGroup
                // below reflects the selection at that moment.
                return getCurrentItem<PrivilegeGroup>();
            }
        }
        /// <summary>
        /// 获取组合最大数量
        /// </summary>
        public int MaxGroup
        {
            get
            {
                return CacheManagement.MaxPrivilegeGroup;
            }
        }
        /// <summary>
        /// 增加组合
        /// </summary>
        /// <returns></returns>
        public override bool doAddItem()
        {
            // The limit is checked against the cache, not the grid rows. For example, with
            // MaxGroup 10, adding is allowed while the cache holds 9 or fewer groups.
            if (CacheManagement.Instance.PriGroupList.Count < MaxGroup)
            {
                // A new group goes to the dialog with the second argument true. The result is true
                // only if the dialog reported a change.
                return doShowDialog<PrivilegeGroupEditViewModel>(doGroup.GenerateDataInfo(), true).MakeChange;
            }
            else
            {
                UserMessageBox.Error(string.Format("最多支持{0}个组合", MaxGroup), "错误");
                return false;
            }

        }
        /// <summary>
        /// 删除组合
        /// </summary>
        /// <returns></returns>
        public override bool doDeleteItem()
        {
            if (CurrentGroup != null)
            {
                // Cancelling the confirmation or having no selection both fall through and return
                // false.
                if (UserMessageBox.Confirm(string.Format("确定要删除{0}吗？", CurrentGroup.SidInfo), "系统信息"))
                {
                    // Returns true only when delete reports success. A failed delete shows an
                    // error and returns false.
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
            return false;

        }
        /// <summary>
        /// 编辑组合
        /// </summary>
        /// <returns></returns>
        public override bool doSaveItem()
        {
            if (CurrentGroup != null)
            {
                // Editing passes the selected group itself with the second argument false.
                return doShowDialog<PrivilegeGroupEditViewModel>(CurrentGroup, false).MakeChange;
            }
            return false;
        }
        /// <summary>
        /// 初始化表格列
        /// </summary>
        public override void doInitDataGrid()
        {
            // Every column is OneWay, so the grid only displays group data and never writes back.
            // Person columns bind through person1 to person5, each to its Name.
            MainGrid.Columns.Add(new DataGridTextColumn()
            {
                Header = "组合",
                Binding = new Binding("SidInfo") { Mode = BindingMode.OneWay }
            });

            MainGrid.Columns.Add(new DataGridTextColumn()
            {
                Header = "人员一",
                Binding = new Binding("person1.Name") { Mode = BindingMode.OneWay }
            });
            MainGrid.Columns.Add(new DataGridTextColumn()
            {
                Header = "人员二",
                Binding = new Binding("person2.Name") { Mode = BindingMode.OneWay }

            });
            MainGrid.Columns.Add(new DataGridTextColumn()
            {
                Header = "人员三",
                Binding = new Binding("person3.Name") { Mode = BindingMode.OneWay }
            });
            MainGrid.Columns.Add(new DataGridTextColumn()
            {
                Header = "人员四",
                Binding = new Binding("person4.Name") { Mode = BindingMode.OneWay }

            });
            MainGrid.Columns.Add(new DataGridTextColumn()
            {
                Header = "人员五",
                Binding = new Binding("person5.Name") { Mode = BindingMode.OneWay }

            });

            MainGrid.Columns.Add(new DataGridTextColumn()
            {
                Header = "时段",
                Binding = new Binding("TimeGroupInfo") { Mode = BindingMode.OneWay }

            });

            // The base setup runs after these columns are added. The custom control is then hidden
            // for this window.
            base.doInitDataGrid();
            CustomeUserControlVisibility = false;
        }
        /// <summary>
        /// 刷新组合显示列表
        /// </summary>
        public override void doRefresh()
        {
            // Clears and refills the grid rows from the cache each time, so rows added or removed
            // elsewhere show up only after a refresh.
            _dataList.Clear();
            foreach (var t in CacheManagement.Instance.PriGroupList)
            {
                _dataList.Add(t);
            }

        }
        #endregion


        #region "工具栏的操作"

        public override string DataGridTittle
        {
            get { return "组合权限"; }
        }

        protected override string FilePath
        {
            get
            {
                // The folder under ExecutePath is created on first use. Every read of FilePath
                // checks that it exists.
                if (!System.IO.Directory.Exists(Path.Combine(ExecutePath, "组合权限")))
                {
                    System.IO.Directory.CreateDirectory(Path.Combine(ExecutePath, "组合权限"));
                }
                return Path.Combine(ExecutePath, "组合权限");
            }
        }

        protected override string FileFilter
        {
            get { return "组合权限 (*.pg)|*.pg"; }
        }

        protected override void doDownloadData(object obj)
        {
            bool isok = true;
            // The waiting dialog is sized to the number of grid rows being imported.
            showWaiting(_dataList.Count);
            foreach (var info in _dataList)
            {
                var pinfo = info as PrivilegeGroup;
                if (pinfo == null)
                {
                    isok = false;
                    break;
                }
                PrivilegeGroup oldinfo = null;
                // Matches on PrivilegeGroup equality, whatever that type defines it to be. If no
                // cached group matches, -1 leaves oldinfo null and the row is added as a new
                // group.
                int findindex = CacheManagement.Instance.PriGroupList.IndexOf(pinfo);
                if (findindex >= 0 && findindex < CacheManagement.Instance.PriGroupList.Count)
                {
                    oldinfo = CacheManagement.Instance.PriGroupList[findindex];
                }
                if (oldinfo != null)
                {
                    //有该记录
                    if (oldinfo.Compare(pinfo))
                    {
                        //一致直接忽略
                        continue;
                    }
                    else
                    {
                        //不一致的询问用户是否要用文件中的记录覆盖设备中的记录
                        if (confirmInfo(string.Format("文件中的{0}与系统中的{0}不一致，是否用文件中的信息覆盖系统中的信息？", pinfo.SidInfo)))
                        {
                            //修改
                            oldinfo = pinfo;
                            // After the assignment above, oldinfo is the file's group. Employees
                            // whose CardId is missing from the cached Employees are collected
                            // first and removed afterwards, so EmployeeList is not changed while
                            // it is being enumerated.
                            List<PrivilegeInfo> toRemoveEmps = new List<PrivilegeInfo>(); 
                            foreach (var emp in oldinfo.EmployeeList)
                            {
                                if (!CacheManagement.Instance.Employees.ContainsKey(emp.CardId))
                                {
                                    toRemoveEmps.Add(emp); 
                                }
                            }
                            if (toRemoveEmps.Count > 0)
                            {
                                foreach (var emp in toRemoveEmps)
                                {
                                    oldinfo.EmployeeList.Remove(emp); 
                                }
                            }
                            // Edit is called on the file's group with the unknown employees
                            // removed. A false result stops the whole import.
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
                    if (CacheManagement.Instance.PriGroupList.Count >= MaxGroup)
                    {
                        // The cap applies only to new groups. Overwriting an existing group is
                        // never blocked by the limit.
                        showErrorMsg("组合权限数量已经达到上限，不能增加。");
                        isok = false;
                        break;
                    }
                    //增加
                    if (!pinfo.Add())
                    {
                        isok = false;
                        break;
                    }
                }
            }
            // Runs on every path, including early breaks, so the waiting dialog always closes
            // before any error is shown.
            closeWaiting();
            if (!isok)
            {
                showErrorMsg("下载过程出现错误，请重试!");
            }
            // Refreshes even after a failure, so the grid shows whatever was applied before the
            // import stopped.
            doStartRefresh();
        }
        #endregion

    }
}
