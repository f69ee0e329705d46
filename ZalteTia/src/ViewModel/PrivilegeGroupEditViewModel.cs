/*
 * Backs the dialog that creates or edits a multi-card privilege group. It lists cached employees
 * without SingleCard as candidates and keeps the group's members in SelectedList. Pending
 * membership changes are kept in addList and removeList. On save, the code needs at least two
 * members, copies them into CurrentGroup.EmployeeList and rejects a duplicate group. It then
 * persists with Add or Edit. Only after success does it update each affected employee's PriGroup
 * list and close. A group holds at most five members.
 */
using GalaSoft.MvvmLight.Command;
using ZalteTia.Common;
using ZalteTia.DataInfo;
using ZalteTia.Module.Message;
using System.Collections.Generic;
using System.Linq;
using ZalteTia.Views;

namespace ZalteTia.ViewModel
{
    public class PrivilegeGroupEditViewModel : ChildWindowViewModelBase<PrivilegeGroupEdit>
    {
        public PrivilegeGroupEditViewModel(PrivilegeGroup group, bool addNew)
        {
            // CurrentGroup is the result of group.Clone, and all edits and the save go through it.
            CurrentGroup = group.Clone<PrivilegeGroup>();
            AddNew = addNew;
            EmployeeWithNoSinglePrivielgeList = new System.Collections.ObjectModel.ObservableCollection<PrivilegeInfo>();
            SelectedList = new System.Collections.ObjectModel.ObservableCollection<PrivilegeInfo>();
            TimeList = new List<TimeGroup>();
            // initInfo runs last because it needs all three collections created above.
            initInfo();
        }

        void initInfo()
        {
            // Employees with SingleCard set never appear as candidates, so they can only be
            // members if they were already in the group's EmployeeList.
            foreach (PrivilegeInfo info in CacheManagement.Instance.Employees.Values.Where(info=>!info.SingleCard))
            {
                EmployeeWithNoSinglePrivielgeList.Add(info);
            }
            // Each existing member is moved out of the candidate list and placed in addList, so a
            // successful save ensures its PriGroup holds this group.
            foreach(PrivilegeInfo empoyee in CurrentGroup.EmployeeList)
            {
                AddEmployeeToGroup(empoyee);
            }

            foreach (TimeGroup group in CacheManagement.Instance.TimeGroupList.Values)
            {
                TimeList.Add(group);
            }
            // A new TimeGroup is added when the cache has none, so the list is never empty.
            if (TimeList.Count == 0)
            {
                TimeList.Add(new TimeGroup());
            }
            SelectedTimeGroup = CurrentGroup.TimeGroup;
        }
        /// <summary>
        /// 持有所有人员的集合，用户不能取消任何员工的单组权限
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<PrivilegeInfo> EmployeeWithNoSinglePrivielgeList { get; private set; }


        /// <summary>
        /// Pending changes, applied to PriGroup lists only after a successful save. An employee is
        /// kept in at most one of the two lists.
        /// </summary>
        List<PrivilegeInfo> addList = new List<PrivilegeInfo>();
        List<PrivilegeInfo> removeList = new List<PrivilegeInfo>();

        /// <summary>
        /// 持有当前修改的组合内的员工集合
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<PrivilegeInfo> SelectedList { get; private set; }


        public PrivilegeGroup CurrentGroup { get; private set; }
        public bool AddNew { get; private set; }

        /// <summary>
        /// 时区列表
        /// </summary>
        public List<TimeGroup> TimeList { get; private set; }
        /// <summary>
        /// 当前应用时区
        /// </summary>
        public TimeGroup SelectedTimeGroup
        {
            get { return CurrentGroup.TimeGroup; }
            // Stores the chosen group's sid, or byte.MaxValue for no selection, then notifies the
            // view.
            set
            {
                if (value != null)
                {
                    CurrentGroup.timeGroup = value.sid;
                }
                else
                {
                    CurrentGroup.timeGroup = byte.MaxValue;
                }
                RaisePropertyChanged("SelectedTimeGroup");
            }
        }

        public override string Title
        {
            get
            {
                return AddNew ? "新增多卡组" : "编辑多卡组";
            }
        }

        private RelayCommand _saveCommand;
        public RelayCommand SaveCommand
        {
            get
            {
                return _saveCommand ?? (_saveCommand = new RelayCommand(doSave));
            }
        }

        void doSave()
        {
            if (CurrentGroup != null)
            {

                // For example, a single selected employee stops the save with an error and nothing
                // is written.
                if (SelectedList.Count < 2)
                {
                    UserMessageBox.Error("每个组合至少由2名以上成员组成", "错误");
                    return;
                }
                // EmployeeList is rebuilt from SelectedList before haveSameGroup runs, so the
                // duplicate check sees the membership that will be saved.
                CurrentGroup.EmployeeList.Clear();
                foreach (PrivilegeInfo empoyee in SelectedList)
                {
                    CurrentGroup.EmployeeList.Add(empoyee);
                }

                if (CurrentGroup.haveSameGroup())
                {
                    UserMessageBox.Error("已经拥有同样的组合，请勿重复。", "错误");
                    return;
                }

                if (AddNew)
                {
                    MakeChange = CurrentGroup.Add();
                }
                else
                {
                    MakeChange = CurrentGroup.Edit();
                }

                // Membership lists change only after Add or Edit reports success, and the Contains
                // checks prevent double entries or removal of an absent group.
                if (MakeChange)
                {
                    foreach (PrivilegeInfo info in addList)
                    {
                        if (!info.PriGroup.Contains(CurrentGroup))
                        {
                            info.PriGroup.Add(CurrentGroup);
                        }
                    }

                    foreach (PrivilegeInfo info in removeList)
                    {
                        if (info.PriGroup.Contains(CurrentGroup))
                        {
                            info.PriGroup.Remove(CurrentGroup);
                        }
                    }

                    Close();
                }
                else
                {
                    // The dialog stays open and no employee's PriGroup changes, but EmployeeList
                    // on CurrentGroup already holds the new members.
                    UserMessageBox.Error("操作失败", "错误");
                }
            }
        }

        /// <summary>
        /// 添加员工到当前修改组合中
        /// </summary>
        /// <param name="curentEmployee"></param>
        void AddEmployeeToGroup(PrivilegeInfo curentEmployee)
        {
            // Each step checks Contains first, so adding an employee already in the group changes
            // nothing.
            if (!SelectedList.Contains(curentEmployee))
            {
                SelectedList.Add(curentEmployee);
            }

            if (EmployeeWithNoSinglePrivielgeList.Contains(curentEmployee))
            {
                EmployeeWithNoSinglePrivielgeList.Remove(curentEmployee);
            }

            if (!addList.Contains(curentEmployee))
            {
                addList.Add(curentEmployee);
            }

            if (removeList.Contains(curentEmployee))
            {
                removeList.Remove(curentEmployee);
            }
        }

        /// <summary>
        /// Returns the employee to the candidate list and records the removal, cancelling any
        /// pending addition.
        /// </summary>
        void removeEmployeeFromGroup(PrivilegeInfo curentEmployee)
        {
            if (SelectedList.Contains(curentEmployee))
            {
                SelectedList.Remove(curentEmployee);
            }

            if (!EmployeeWithNoSinglePrivielgeList.Contains(curentEmployee))
            {
                EmployeeWithNoSinglePrivielgeList.Add(curentEmployee);
            }

            if (!removeList.Contains(curentEmployee))
            {
                removeList.Add(curentEmployee);
            }

            if (addList.Contains(curentEmployee))
            {
                addList.Remove(curentEmployee);
            }
        }
        RelayCommand<PrivilegeInfo> _removeEmployee;
        public RelayCommand<PrivilegeInfo> RemoveEmployeeCommand
        {
            get
            {
                return _removeEmployee ?? (_removeEmployee = new RelayCommand<PrivilegeInfo>(doRemoveEmployee));
            }
        }
        /// <summary>
        /// A null parameter means no member was selected, so only a prompt is shown.
        /// </summary>
        void doRemoveEmployee(PrivilegeInfo currentEmployee)
        {
            if (currentEmployee == null)
            {
                UserMessageBox.Info("请选择一个人员", "系统信息");
                return;
            }
            removeEmployeeFromGroup(currentEmployee);
        }

        RelayCommand<PrivilegeInfo> _addEmployee;
        public RelayCommand<PrivilegeInfo> AddEmployeeCommand
        {
            get
            {
                return _addEmployee ?? (_addEmployee = new RelayCommand<PrivilegeInfo>(doAddEmployee));
            }
        }
        void doAddEmployee(PrivilegeInfo currentEmployee)
        {
            // The limit is checked before the null check. With four members a fifth can be added,
            // after which every further add shows the limit message.
            if (SelectedList.Count >= 5)
            {
                UserMessageBox.Info("每个组合只允许5个人员", "系统信息");
                return;
            }
            if (currentEmployee == null)
            {
                UserMessageBox.Info("请在人员列表中选择一个人员", "系统信息");
                return;
            }
            AddEmployeeToGroup(currentEmployee);
        }
    }
}
