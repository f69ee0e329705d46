/*
 * Backs the dialog that adds or edits a time group through the result of group.Clone. The group's
 * own CheckGroupValid is registered as a validation check. Saving is refused while hasError is
 * set. Otherwise it calls Add or Edit and closes only when that succeeds.
 */
using ZalteTia.Common;
using ZalteTia.DataInfo;
using ZalteTia.Module.Message;
using GalaSoft.MvvmLight.Command;
using ZalteTia.Views;

namespace ZalteTia.ViewModel
{
    public class TimeGroupEditViewModel : ChildWindowViewModelBase<EditTimeGroup>
    {
        public TimeGroupEditViewModel(TimeGroup group, bool addNew)
        {
            CurrentGroup = group.Clone<TimeGroup>();
            AddNew = addNew;

            // Registers the CheckGroupValid method of the group being edited under the key
            // verifyGroup, so validation judges the values entered in this dialog.
            checkList.Add("verifyGroup", CurrentGroup.CheckGroupValid);
        }

        public TimeGroup CurrentGroup { get; private set; }
        public bool AddNew { get; private set; }
        public override string Title
        {
            get
            {
                return AddNew ? "新增时段组" : "编辑时段组";
            }
        }

        private RelayCommand _saveGroupCommand;
        public RelayCommand SaveGroupCommand
        {
            get
            {
                return _saveGroupCommand ?? (_saveGroupCommand = new RelayCommand(doSaveCurrentGroup));
            }
        }

        void doSaveCurrentGroup()
        {

            //首先验证周一到周日中的数据时候输入正确
            if (hasError)
            {
                // The validation message in Error is shown and the dialog stays open with nothing
                // saved.
                UserMessageBox.Error(Error, "错误");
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
            if (MakeChange)
            {
                Close();
            }
            else
            {
                // When Add or Edit fails, the dialog stays open so the user can retry or cancel.
                UserMessageBox.Error("操作失败", "错误");
            }
        }


    }
}
