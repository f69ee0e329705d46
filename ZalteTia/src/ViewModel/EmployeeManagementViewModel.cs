using System.Windows.Controls;
using System.Windows.Data;
using GalaSoft.MvvmLight.Command;
using ZalteTia.DataInfo;
using ZalteTia.Module.Message;

namespace ZalteTia.ViewModel
{
    /// <summary>
    /// 人员管理的视图模型
    /// </summary>
    public class EmployeeManagementViewModel : SysaniaLocalDataGridWindowViewModelBase<Views.EmployeeManagement>
    {
        /// <summary>
        /// This one instance is kept for the view model's lifetime. It builds new person records
        /// and picks a free Sid when a downloaded row's position is already taken.
        /// </summary>
        DataInfo.EmployeeManagement doEmployee = new DataInfo.EmployeeManagement();
        public EmployeeManagementViewModel()
            : base("人员管理")
        {

        }

        #region 命令处理函数
        /// <summary>
        /// 获取当前选中的人员
        /// </summary>
        public PrivilegeInfo CurrentEmployee
        {
            get
            {
                return getCurrentItem<PrivilegeInfo>();
            }
        }

        /// <summary>
        /// Opens the edit dialog that fits the controller: the combo kind edits fingerprints in
        /// the person's cache.
        /// </summary>
        bool showEdit(PrivilegeInfo info, bool addNew)
        {
            if (ServerType.deviceType == DeviceType.COMBO)
            {
                return doShowDialog<ComboEmployeeEditViewModel>(info, addNew).MakeChange;
            }
            return doShowDialog<EmployeeEditViewModel>(info, addNew).MakeChange;
        }

        /// <summary>
        /// 增加人员
        /// </summary>
        public override bool doAddItem()
        {
            // The limit compares against the cache, so adding is allowed only while fewer than
            // MaxEmployees are held. At exactly MaxEmployees the error is shown and no dialog
            // opens.
            if (CacheManagement.Instance.Employees.Count < CacheManagement.MaxEmployees)
            {
                return showEdit(doEmployee.GenerateDataInfo(), true);
            }
            else
            {
                UserMessageBox.Error(string.Format("最多支持{0}个人员", CacheManagement.MaxEmployees), "错误");
                return false;
            }
        }

        /// <summary>
        /// 删除人员
        /// </summary>
        public override bool doDeleteItem()
        {
            if (CurrentEmployee != null)
            {
                if (UserMessageBox.Confirm(string.Format("确定要删除{0}吗？", CurrentEmployee.Name), "系统信息"))
                {
                    // Returns true only for a confirmed delete that succeeded. Having no selection
                    // or declining the confirmation returns false with no message.
                    if (CurrentEmployee.delete())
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
        /// 编辑人员
        /// </summary>
        public override bool doSaveItem()
        {
            if (CurrentEmployee != null)
            {
                return showEdit(CurrentEmployee, false);
            }
            return false;
        }

        private RelayCommand _changeCardIDCommand;
        /// <summary>更换卡号</summary>
        public RelayCommand ChangeCardIDCommand
        {
            get
            {
                return _changeCardIDCommand ?? (_changeCardIDCommand = new RelayCommand(doChangeCardID));
            }
        }

        void doChangeCardID()
        {
            if (CurrentEmployee == null)
            {
                UserMessageBox.Info("请选择一个人员", "系统信息");
                return;
            }
            // The grid refreshes only when the dialog reports a change. A cancelled card change
            // leaves the rows as they are.
            if (doShowDialog<ChangeCardIDViewModel>(CurrentEmployee).MakeChange)
            {
                doStartRefresh();
            }
        }

        /// <summary>
        /// 初始化表格列
        /// </summary>
        public override void doInitDataGrid()
        {
            MainGrid.Columns.Add(new DataGridTextColumn()
            {
                Header = "工号",
                Binding = new Binding("EmployeeID") { Mode = BindingMode.OneWay }
            });
            MainGrid.Columns.Add(new DataGridTextColumn()
            {
                Header = "姓名",
                Binding = new Binding("Name") { Mode = BindingMode.OneWay }
            });
            MainGrid.Columns.Add(new DataGridTextColumn()
            {
                Header = "助记码",
                Binding = new Binding("zjm") { Mode = BindingMode.OneWay }
            });
            MainGrid.Columns.Add(new DataGridTextColumn()
            {
                Header = "卡号",
                Binding = new Binding("CardIDString") { Mode = BindingMode.OneWay }
            });
            MainGrid.Columns.Add(new DataGridTextColumn()
            {
                Header = "有效期",
                Binding = new Binding("expireTime") { Mode = BindingMode.OneWay, StringFormat = "yyyy/MM/dd" }
            });
            MainGrid.Columns.Add(new DataGridTextColumn()
            {
                Header = "密码",
                Binding = new Binding("PasswordInfo") { Mode = BindingMode.OneWay }
            });
            MainGrid.Columns.Add(new DataGridTextColumn()
            {
                Header = "时段",
                Binding = new Binding("TimeGroupInfo") { Mode = BindingMode.OneWay }
            });
            MainGrid.Columns.Add(new DataGridTextColumn()
            {
                Header = "权限",
                Binding = new Binding("PriInfo") { Mode = BindingMode.OneWay }
            });

            base.doInitDataGrid();
        }

        public override void doRefresh()
        {
            // The list is rebuilt from the cache on every refresh, so rows follow the dictionary's
            // order and not the order they were added.
            _dataList.Clear();
            foreach (var info in CacheManagement.Instance.Employees.Values)
            {
                _dataList.Add(info);
            }
        }
        #endregion

        #region "工具栏的操作"

        public override string DataGridTittle
        {
            get { return "人员"; }
        }

        protected override string FilePath
        {
            get { return FileLocation.EmployeePath; }
        }

        protected override string FileFilter
        {
            get { return "人员文件 (*.em)|*.em"; }
        }

        /// <summary>
        /// As in TimeGroupManagementViewModel: each row is written to the controller, the first
        /// failed Add or Edit stops the loop. Rows are matched on the key the cache uses: personId
        /// on the combo kind, CardId on the others.
        /// </summary>
        protected override void doDownloadData(object obj)
        {
            bool isok = true;
            showWaiting(_dataList.Count);
            foreach (var info in _dataList)
            {
                // On the combo kind, a row that is not a ComboPrivilegeInfo gives null and ends
                // the whole download with the general error. Rows written before it stay on the
                // device.
                var pinfo = ServerType.deviceType == DeviceType.COMBO ? info as ComboPrivilegeInfo : info as PrivilegeInfo;
                if (pinfo == null)
                {
                    isok = false;
                    break;
                }
                // This cast cannot fail: on the combo kind, pinfo came from the ComboPrivilegeInfo
                // conversion just above.
                uint key = ServerType.deviceType == DeviceType.COMBO ? ((ComboPrivilegeInfo)pinfo).personId : pinfo.CardId;
                PrivilegeInfo oldinfo = null;
                // A missing key leaves oldinfo null, which sends the row to the add branch.
                CacheManagement.Instance.Employees.TryGetValue(key, out oldinfo);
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
                        if (confirmInfo(string.Format("文件中的{0}与系统中的{0}不一致，是否用文件中的信息覆盖系统中的信息？", pinfo.Name)))
                        {
                            //修改，沿用系统中该人员的位置
                            pinfo.Sid = oldinfo.Sid;
                            // Edit is called on the file row, which now carries the stored
                            // person's Sid. The old object is only replaced in this local
                            // variable.
                            oldinfo = pinfo;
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
                    if (CacheManagement.Instance.Employees.Count >= CacheManagement.MaxEmployees)
                    {
                        // The limit is checked only for new rows, because an edit does not change
                        // the count.
                        showErrorMsg("人员数量已经达到上限，不能增加。");
                        isok = false;
                        break;
                    }
                    //增加，位置已被占用时换一个空位置
                    if (doEmployee.haveSameSID(pinfo.Sid))
                    {
                        // A taken Sid is replaced before Add, so the new person cannot overwrite
                        // another person's position.
                        pinfo.Sid = doEmployee.getNewSid(0);
                    }
                    if (!pinfo.Add())
                    {
                        isok = false;
                        break;
                    }
                }
            }
            // The waiting dialog is closed on every way out of the loop, including each break.
            closeWaiting();
            if (!isok)
            {
                showErrorMsg("下载过程出现错误，请重试!");
            }
            // The refresh also runs after a failure, so rows written before the failure show.
            doStartRefresh();
        }
        #endregion
    }
}
