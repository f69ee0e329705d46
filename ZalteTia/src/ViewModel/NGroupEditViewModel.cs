/*
 * Backs the dialog that creates or edits an N-card group. It splits candidate employees between an
 * available list and a selected-member list, and records pending additions and removals. initInfo
 * fills these lists from getNCardEmployee, from the group's existing members and from the cached
 * time groups. On save, the code requires at least two members and writes the members and card
 * count into CurrentGroup. It then rejects a duplicate group and persists with Add or Edit. Only
 * after that succeeds does it update each affected employee's nGruop list and close. No more than
 * 15 members can be added.
 */
using GalaSoft.MvvmLight.Command;
using ZalteTia.Common;
using ZalteTia.DataInfo;
using ZalteTia.Module.Message;
using System.Collections.Generic;
using ZalteTia.Views;

namespace ZalteTia.ViewModel
{
    public class NGroupEditViewModel : ChildWindowViewModelBase<NGroupEdit>
    {
        /// <summary>
        /// Holds every N-card employee, loaded once by initInfo.
        /// </summary>
        List<ComboPrivilegeInfo> allList = null;

        private int _cardsCount;
        /// <summary>
        /// The bound card count is narrowed to a byte and copied into CurrentGroup.CardsCount only
        /// when saving.
        /// </summary>
        public int CardsCount
        {
            get
            {
                return _cardsCount;
            }
            set
            {
                _cardsCount = value;
                RaisePropertyChanged("CardsCount");
            }
        }

        DataInfo.EmployeeManagement doEmployee = new DataInfo.EmployeeManagement();
        /// <summary>
        /// addList and removeList hold pending membership changes, and an employee is never in
        /// both. They are applied to employees' nGruop lists only after a successful save, so
        /// closing without saving leaves employees unchanged.
        /// </summary>
        List<ComboPrivilegeInfo> addList = new List<ComboPrivilegeInfo>();
        List<ComboPrivilegeInfo> removeList = new List<ComboPrivilegeInfo>();
        /// <summary>
        /// The available list must be filled before members are added, because AddEmployeeToGroup
        /// moves each existing member out of it. Existing members also enter addList, so a
        /// successful save ensures their nGruop contains this group.
        /// </summary>
        void initInfo()
        {
            
           allList = doEmployee.getNCardEmployee();
           CardsCount = CurrentGroup.CardsCount;
            foreach(ComboPrivilegeInfo info in allList)
            {
                EmployeeWithNoSinglePrivielgeList.Add(info);
            }
            foreach(ComboPrivilegeInfo empoyee in CurrentGroup.personList)
            {
                AddEmployeeToGroup(empoyee);
            }

            foreach (TimeGroup group in CacheManagement.Instance.TimeGroupList.Values)
            {
                TimeList.Add(group);
            }
            // When no time groups are cached, a new TimeGroup is added so the list is never empty.
            if (TimeList.Count == 0)
            {
                TimeList.Add(new TimeGroup());
            }
            // Passing the group's own time group through the setter writes its sid back into
            // timeGroup, or byte.MaxValue if it is null.
            SelectedTimeGroup = CurrentGroup.TimeGroup;
        }

        public NGroupEditViewModel(NCardGroupInfo group, bool addNew)
        {

            
            // CurrentGroup is the result of group.Clone, and every edit and the save go through
            // it.
            CurrentGroup = group.Clone<NCardGroupInfo>();
            AddNew = addNew;
            // These collections must exist before initInfo runs, because initInfo fills them.
            EmployeeWithNoSinglePrivielgeList = new System.Collections.ObjectModel.ObservableCollection<ComboPrivilegeInfo>();
            SelectedList = new System.Collections.ObjectModel.ObservableCollection<ComboPrivilegeInfo>();
            TimeList = new List<TimeGroup>();
            initInfo();
        }

        /// <summary>
        /// 持有所有人员的集合，用户不能取消任何员工的单组权限
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<ComboPrivilegeInfo> EmployeeWithNoSinglePrivielgeList { get; private set; }

        /// <summary>
        /// 持有当前修改的组合内的员工集合
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<ComboPrivilegeInfo> SelectedList { get; private set; }


        public NCardGroupInfo CurrentGroup { get; private set; }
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
            // Stores the chosen group's sid, or byte.MaxValue when nothing is selected, then
            // notifies the view.
            set
            {
                if (value != null)
                {
                    CurrentGroup.timeGroup = value.sid;
                }
                else {
                    CurrentGroup.timeGroup = byte.MaxValue;
                }
                RaisePropertyChanged("SelectedTimeGroup");
            }
        }

        public override string Title
        {
            get {
                return AddNew ? "新增任意组全" : "编辑任意组合";
            }
        }

        private RelayCommand _saveCommand;
        public RelayCommand SaveCommand
        {
            get {
                return _saveCommand ?? (_saveCommand = new RelayCommand(doSave));
            }
        }

        void doSave()
        {
            if (CurrentGroup != null)
            {
              
               

                // A group needs at least two members; for example, one selected employee stops the
                // save here.
                if (SelectedList.Count <2)
                {
                    UserMessageBox.Error("每个组合至少由2名以上成员组成","错误");
                    return;
                }
                // personList is replaced by SelectedList and the count copied before haveSameGroup
                // runs, so the duplicate check compares the group as it will be saved.
                CurrentGroup.personList.Clear();
                foreach(ComboPrivilegeInfo empoyee in SelectedList)
                {
                    CurrentGroup.personList.Add(empoyee);
                }
                CurrentGroup.CardsCount = (byte)CardsCount;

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

                // The Contains checks make these updates repeatable, so an employee is never given
                // the group twice or asked to drop a group it lacks.
                if (MakeChange)
                {
                    foreach (ComboPrivilegeInfo info in addList)
                    {
                        if (!info.nGruop.Contains(CurrentGroup))
                        {
                            info.nGruop.Add(CurrentGroup);
                        }
                    }

                    foreach (ComboPrivilegeInfo info in removeList)
                    {
                        if (info.nGruop.Contains(CurrentGroup))
                        {
                            info.nGruop.Remove(CurrentGroup);
                        }
                    }

                    Close();
                }
                else
                {
                    // On failure the dialog stays open and no employee's nGruop changes.
                    // CurrentGroup keeps the member list and count written above.
                    UserMessageBox.Error("操作失败", "错误");
                }
            }
        }

        /// <summary>
        /// Moves an employee from the available list to the selected list and marks it as added,
        /// cancelling any pending removal. Each step checks Contains first, so calling it twice has
        /// no extra effect.
        /// </summary>
        void AddEmployeeToGroup(ComboPrivilegeInfo curentEmployee)
        {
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
        /// Mirrors AddEmployeeToGroup. It returns the employee to the available list and marks it
        /// for removal, cancelling any pending addition.
        /// </summary>
        void removeEmployeeFromGroup(ComboPrivilegeInfo curentEmployee)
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
        RelayCommand<ComboPrivilegeInfo> _removeEmployee;
        public RelayCommand<ComboPrivilegeInfo> RemoveEmployeeCommand
        {
            get {
                return _removeEmployee ?? (_removeEmployee = new RelayCommand<ComboPrivilegeInfo>(doRemoveEmployee));
            }
        }
        /// <summary>
        /// A null parameter means nothing was selected in the member list, so only a prompt is
        /// shown.
        /// </summary>
        void doRemoveEmployee(ComboPrivilegeInfo currentEmployee)
        {
            if (currentEmployee == null)
            {
                UserMessageBox.Info("请选择一个人员", "系统信息");
                return;
            }
            removeEmployeeFromGroup(currentEmployee);
        }

        RelayCommand<ComboPrivilegeInfo> _addEmployee;
        public RelayCommand<ComboPrivilegeInfo> AddEmployeeCommand
        {
            get {
                return _addEmployee ?? (_addEmployee = new RelayCommand<ComboPrivilegeInfo>(doAddEmployee));
            }
        }
        void doAddEmployee(ComboPrivilegeInfo currentEmployee)
        {
            // The cap is checked before the null check. With 14 members a 15th can still be added,
            // after which every add, even with no selection, shows the limit message.
            if (SelectedList.Count >= 15)
            {
                UserMessageBox.Info("每个组合只允许15个人员", "系统信息");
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
