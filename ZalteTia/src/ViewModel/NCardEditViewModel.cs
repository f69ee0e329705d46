/*
 * Edits the cached NCardInfo configuration: one fixed person, a card count, a time group and a
 * selected group of employees. It works on the object returned by cloning the cached value and
 * saves it only through info.Edit when Save runs. Employees move between three places: the
 * available list, SelectedList and Person. The add, remove and Person paths keep each employee in
 * at most one of them. initInfo loads all candidates as available first, then moves the saved
 * members and the fixed person out of that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalteTia.DataInfo;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.Collections.ObjectModel;
using ZalteTia.Module.Message;
using ZalteTia.DataInfo.Package.OuputPackage;
using ZalteTia.Common;
using ZalteTia.Views;

namespace ZalteTia.ViewModel
{
    public class NCardEditViewModel : ChildWindowViewModelBase<NCardEdit>
    {
        /// <summary>
        /// Upper limit on SelectedList, enforced only by doAddEmployee. Members loaded from the
        /// saved configuration in initInfo are not counted against it.
        /// </summary>
        const int MAX_NUM = 15;

        public NCardEditViewModel()
            : base()
        {
            EmployeeWithNoSinglePrivielgeList = new ObservableCollection<ComboPrivilegeInfo>();
            SelectedList = new ObservableCollection<ComboPrivilegeInfo>();
            TimeList = new List<TimeGroup>();
            info = CacheManagement.Instance.nCard.Clone<NCardInfo>();
            initInfo();
        }

        NCardInfo info;

        void initInfo()
        {
            allList = doEmployee.getNCardEmployee();
            CardsCount = info.CardsCount;
            // Every candidate starts in the available list. The saved members added next are then
            // moved out of it, so this order matters.
            foreach (var emp in allList)
            {
                EmployeeWithNoSinglePrivielgeList.Add(emp);
            }
            foreach (var emp in info.personList)
            {
                AddEmployeeToGroup(emp);
            }
            foreach (var group in CacheManagement.Instance.TimeGroupList.Values)
            {
                TimeList.Add(group);
            }

            // An empty cache still gives the time list one default TimeGroup entry.
            if (TimeList.Count == 0)
                TimeList.Add(new TimeGroup());

            SelectedTimeGroup = info.TimeGroup;

            if (info != null)
            {
                // Assigned last, so the Person setter can pull the fixed person out of both the
                // selected and available lists.
                Person = info.person;
            }
        }
        int _cardsCount;
        /// <summary>
        /// 卡片数量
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

        ComboPrivilegeInfo _person;
        /// <summary>
        /// 固定人员
        /// </summary>
        public ComboPrivilegeInfo Person
        {
            get
            {
                return _person;
            }
            set
            {
                // The previous fixed person returns to the available list before the new one is
                // taken.
                if (_person != null && !EmployeeWithNoSinglePrivielgeList.Contains(_person))
                    EmployeeWithNoSinglePrivielgeList.Add(_person);

                if (value != null)//个人
                {
                    // removeEmployeeFromGroup puts the employee into the available list, so the
                    // Remove just below is needed to take them out again. A fixed person therefore
                    // ends up in neither list. Setting null only returns the old person.
                    removeEmployeeFromGroup(value);
                    if (EmployeeWithNoSinglePrivielgeList.Contains(value))
                        EmployeeWithNoSinglePrivielgeList.Remove(value);

                }
                _person = value;
                RaisePropertyChanged("Person");
            }
        }

        RelayCommand _getEmployeeCommand;
        public RelayCommand GetEmployeeCommand
        {
            get
            {
                if (_getEmployeeCommand == null)
                {
                    _getEmployeeCommand = new RelayCommand(getEmployee);
                }
                return _getEmployeeCommand;
            }
        }

        void getEmployee()
        {
            var ce = doShowDialog<ChooseEmployeeViewModel>(new object[] { allList });
            // A cancelled chooser or an empty choice leaves Person unchanged.
            if (ce != null && ce.Current != null)
                Person = ce.Current;
        }

        List<ComboPrivilegeInfo> allList;

        public ObservableCollection<ComboPrivilegeInfo> EmployeeWithNoSinglePrivielgeList { get; private set; }

        public ObservableCollection<ComboPrivilegeInfo> SelectedList { get; private set; }

        /// <summary>
        /// Mirror records of membership changes. Adding puts an employee in addList and takes them
        /// out of removeList, and removing does the reverse.
        /// </summary>
        List<ComboPrivilegeInfo> addList = new List<ComboPrivilegeInfo>();
        List<ComboPrivilegeInfo> removeList = new List<ComboPrivilegeInfo>();

        public List<TimeGroup> TimeList { get; private set; }

        public TimeGroup SelectedTimeGroup
        {
            get
            {
                return info.TimeGroup;
            }
            set
            {
                if (value != null)
                    info.timeGroup = value.sid;
                else
                    info.timeGroup = 0xff;
                RaisePropertyChanged("SelectedTimeGroup");
            }
        }

        RelayCommand _saveCommand;
        public RelayCommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    _saveCommand = new RelayCommand(doSave);
                }
                return _saveCommand;
            }
        }

        DataInfo.EmployeeManagement doEmployee = new DataInfo.EmployeeManagement();

        private void doSave()
        {
            if (info != null)
            {
                info.person = Person;
                // CardsCount is narrowed to a byte, so only 0 to 255 are kept as entered. For
                // example, 256 would be stored as 0.
                info.CardsCount = (byte)CardsCount;
                // The stored member list is replaced wholesale with SelectedList, in its on-screen
                // order. Edit's result picks the message, and the window stays open either way.
                info.personList.Clear();
                info.personList.AddRange(SelectedList);
                if (info.Edit())
                {
                    UserMessageBox.Info("保存成功", "系统信息");
                }
                else
                {
                    UserMessageBox.Error("保存失败", "错误");
                }
            }
        }

        void AddEmployeeToGroup(ComboPrivilegeInfo curentEmployee)
        {
            // Each step checks membership first, so repeated calls leave the lists unchanged.
            if (!SelectedList.Contains(curentEmployee))
                SelectedList.Add(curentEmployee);

            if (EmployeeWithNoSinglePrivielgeList.Contains(curentEmployee))
                EmployeeWithNoSinglePrivielgeList.Remove(curentEmployee);

            if (!addList.Contains(curentEmployee))
                addList.Add(curentEmployee);

            if (removeList.Contains(curentEmployee))
                removeList.Remove(curentEmployee);
        }

        void removeEmployeeFromGroup(ComboPrivilegeInfo curentEmployee)
        {
            if (SelectedList.Contains(curentEmployee))
                SelectedList.Remove(curentEmployee);

            if (!EmployeeWithNoSinglePrivielgeList.Contains(curentEmployee))
                EmployeeWithNoSinglePrivielgeList.Add(curentEmployee);

            if (!removeList.Contains(curentEmployee))
                removeList.Add(curentEmployee);

            if (addList.Contains(curentEmployee))
                addList.Remove(curentEmployee);
        }

        RelayCommand<ComboPrivilegeInfo> _removeEmployee;
        public RelayCommand<ComboPrivilegeInfo> RemoveEmployeeCommand
        {
            get
            {
                if (_removeEmployee == null)
                {
                    _removeEmployee = new RelayCommand<ComboPrivilegeInfo>(doRemoveEmployee);
                }
                return _removeEmployee;
            }
        }

        private void doRemoveEmployee(ComboPrivilegeInfo currentEmployee)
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
            get
            {
                if (_addEmployee == null)
                {
                    _addEmployee = new RelayCommand<ComboPrivilegeInfo>(doAddEmployee);
                }
                return _addEmployee;
            }
        }

        private void doAddEmployee(ComboPrivilegeInfo currentEmployee)
        {
            // The limit is checked before the null and fixed-person checks, so a full group
            // reports the limit even when nothing is selected.
            if(SelectedList.Count>=MAX_NUM)
            {
                UserMessageBox.Info("每个组合只允许" + MAX_NUM + "个人员", "系统信息");
                return;
            }

            if (currentEmployee == null)
            {
                UserMessageBox.Info("请在人员列表中选择一个人员", "系统信息");
                return;
            }
            // The fixed person cannot also be a group member. Likewise, the Person setter removes
            // a newly fixed person from the group.
            if (currentEmployee == Person)
            {
                UserMessageBox.Info("该人员已经是固定人员", "系统信息");
                return;
            }
            AddEmployeeToGroup(currentEmployee);
        }
    }
}
