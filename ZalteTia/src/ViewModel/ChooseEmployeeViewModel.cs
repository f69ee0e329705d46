using System.Collections.Generic;
using GalaSoft.MvvmLight.Command;
using ZalteTia.Common;
using ZalteTia.Views;
using ZalteTia.DataInfo;
using ZalteTia.Module.Message;

namespace ZalteTia.ViewModel
{
    /// <summary>
    /// 选择人员：N+1的固定人员
    /// </summary>
    public class ChooseEmployeeViewModel : ChildWindowViewModelBase<ChooseEmployee>
    {
        /// <summary>
        /// The caller's list is stored by reference, not copied.
        /// </summary>
        public ChooseEmployeeViewModel(List<ComboPrivilegeInfo> list)
            : base("选择人员")
        {
            EmployeeList = list;
        }

        public List<ComboPrivilegeInfo> EmployeeList { get; private set; }

        /// <summary>
        /// 选中的人员，取消时为null
        /// </summary>
        public ComboPrivilegeInfo Current { get; private set; }

        RelayCommand<ComboPrivilegeInfo> _chooseCommand;
        public RelayCommand<ComboPrivilegeInfo> ChooseCommand
        {
            get
            {
                return _chooseCommand ?? (_chooseCommand = new RelayCommand<ComboPrivilegeInfo>(doChoose));
            }
        }

        void doChoose(ComboPrivilegeInfo employee)
        {
            // A null parameter means nothing is selected. The window stays open and Current stays
            // null, which is the same result a cancel gives.
            if (employee == null)
            {
                UserMessageBox.Info("请选择一个人员", "系统信息");
                return;
            }
            Current = employee;
            Close();
        }
    }
}
