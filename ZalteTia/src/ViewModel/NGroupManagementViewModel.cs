/*
 * Lists the N-card groups held in CacheManagement.Instance.nGroupList in a grid with four
 * read-only columns. Adding opens NGroupEditViewModel on a new group from
 * doGroup.GenerateDataInfo, refused once the cache holds MaxNCardGroup groups. Editing opens the
 * same dialog on the selected row. Deleting asks for confirmation and then calls the group's
 * delete. Each operation returns whether anything changed.
 */
using ZalteTia.Views;
using ZalteTia.DataInfo;
using System.Windows.Controls;
using System.Windows.Data;
using ZalteTia.Module.Message;

namespace ZalteTia.ViewModel
{
    public class NGroupManagementViewModel : SysaniaLocalDataGridWindowViewModelBase<Views.NGroupManagement>
    {
        DataInfo.NGroupManagement doGroup;
        public NGroupManagementViewModel()
            : base("任意组合开门管理")
        {
            doGroup = new DataInfo.NGroupManagement();
        }



        /// <summary>
        /// The limit comes from CacheManagement.MaxNCardGroup and is used both for the add check
        /// and in the error text.
        /// </summary>
        public int MaxGroup
        {
            get
            {
                return CacheManagement.MaxNCardGroup;
            }
        }

 

        /// <summary>
        /// 当前选中的组合
        /// </summary>
        public NCardGroupInfo CurrentGroup
        {
            get
            {
                return getCurrentItem<NCardGroupInfo>();
            }
        }


        /// <summary>
        /// 添加单个任意组合
        /// </summary>
        /// <returns></returns>
        public override bool doAddItem()
        {
            // The count is read from the cache, so when it equals MaxGroup the add is refused with
            // an error instead of opening the dialog.
            if (CacheManagement.Instance.nGroupList.Count < MaxGroup)
            {
                // Returns the dialog's MakeChange, which becomes true only when its save succeeds.
                return doShowDialog<NGroupEditViewModel>(doGroup.GenerateDataInfo(), true).MakeChange;
            }
            else
            {
                UserMessageBox.Error(string.Format("最多支持{0}个组合",MaxGroup), "错误");
                return false;
            }
        }

        /// <summary>
        /// 删除项目
        /// </summary>
        /// <returns></returns>
        public override bool doDeleteItem()
        {
            if (CurrentGroup != null)
            {
                // The confirmation names the group by its SidInfo.
                if (UserMessageBox.Confirm(string.Format("确定要删除{0}吗？", CurrentGroup.SidInfo), "系统信息"))
                {
                    //删除组内容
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
            // Reached when there is no selection, the user declines or delete fails, and in each
            // case nothing changed.
            return false;
        }

        /// <summary>
        /// 修改当前选中的组合
        /// </summary>
        /// <returns></returns>
        public override bool doSaveItem()
        {
 
            if (CurrentGroup != null)
            {
                // Passes the selected group with addNew false, so the dialog edits and saves it
                // through Edit.
                return doShowDialog<NGroupEditViewModel>(CurrentGroup, false).MakeChange;
            }
            return false;
        }

        /// <summary>
        /// 生产DataGrid
        /// </summary>
        public override void doInitDataGrid()
        {
            // Each column binds one way to a property of NCardGroupInfo by name, so renaming those
            // properties leaves the column empty instead of failing to compile.
            MainGrid.Columns.Add(
              new DataGridTextColumn()
              {
                  Header = "组合",
                  Binding = new Binding("SidInfo") { Mode = BindingMode.OneWay }
              });

            MainGrid.Columns.Add(
            new DataGridTextColumn()
            {
                Header = "组合人员数",
                Binding = new Binding("CardsCount") { Mode = BindingMode.OneWay }
            });

            MainGrid.Columns.Add(
            new DataGridTextColumn()
            {
                Header = "时段",
                Binding = new Binding("TimeGroupInfo") { Mode = BindingMode.OneWay }
            });

            MainGrid.Columns.Add(
            new DataGridTextColumn()
            {
                Header = "组合人员",
                Binding = new Binding("personString") { Mode = BindingMode.OneWay }
            });
            base.doInitDataGrid();
            // This grid does not use the custom user control area.
            this.CustomeUserControlVisibility = false;

        }

        /// <summary>
        /// 刷新界面
        /// </summary>
        public override void doRefresh()
        {
            // Clears first so that repeated refreshes do not duplicate rows, then copies the cache
            // in its order.
            this._dataList.Clear();
            foreach (NCardGroupInfo info in CacheManagement.Instance.nGroupList)
            {
                this._dataList.Add(info);

            }
        }

        protected override void doDownloadData(object obj)
        {

        }

        public override string DataGridTittle
        {
            get { return "任意组合权限"; }
        }

        protected override string FilePath
        {
            get
            {
                // The export folder under ExecutePath is created on first access if missing, so
                // callers always receive an existing directory.
                if (!System.IO.Directory.Exists(System.IO.Path.Combine(ExecutePath, "任意组合权限")))
                {
                    System.IO.Directory.CreateDirectory(System.IO.Path.Combine(ExecutePath, "任意组合权限"));
                }
                return System.IO.Path.Combine(ExecutePath, "任意组合权限");
            }
        }

        protected override string FileFilter
        {
            // Limits the file dialog to .ng files.
            get { return "任意组合权限 (*.ng)|*.ng"; }
        }
    }
}
