/*
 * An employee edit screen for combo records, which can read both cards and fingerprints. Saving
 * checks the form, stores the employee, and then sends any fingerprints cached on the
 * ComboPrivilegeInfo to the device. Closing asks for confirmation while cached fingerprints are
 * still unsent.
 */
using System;
using ZalteTia.DataInfo;
using ZalteTia.Module.Message;
using ZalteTia.DataInfo.Package;
using ZalteTia.DataInfo.Package.OuputPackage;

namespace ZalteTia.ViewModel
{
    public class ComboEmployeeEditViewModel : EmployeeEditViewModel
    {
        public ComboEmployeeEditViewModel(PrivilegeInfo info, bool addNew)
            : base(info, addNew)
        {

        }

        /// <summary>
        /// Opens the fingerprint recording dialog and passes it the current employee cast to
        /// ComboPrivilegeInfo.
        /// </summary>
        protected override void doReadingFinger()
        {
            base.doShowDialog<ComboRecordFingerViewModel>(new object[] { CurrentEmployee as ComboPrivilegeInfo });
        }

        public override bool showReaderCard
        {
            get { return true; }
        }

        public override bool showReaderFinger
        {
            get { return true; }
        }

        /// <summary>
        /// This is null when CurrentEmployee is not a ComboPrivilegeInfo, yet the members below use
        /// it directly, so the employee must be a combo record.
        /// </summary>
        protected ComboPrivilegeInfo currentCombo
        {
            get
            {
                return CurrentEmployee as ComboPrivilegeInfo;
            }
        }

        public override bool ShowSingle
        {
            get
            {
                // This is true only when the employee has no PriGroup entries, no nGruop entries
                // and a false inNCard result.
                return CurrentEmployee.PriGroup.Count == 0 && !CacheManagement.Instance.inNCard(currentCombo)
                    && currentCombo.nGruop.Count == 0;
            }
        }

        protected override void doSaveCommand()
        {
            if (hasError)
            {
                UserMessageBox.Error(Error, "错误"); return;
            }
            CurrentEmployee.password = password1;
            // The checks run in order and stop at the first failure: the privilege downgrade
            // confirmation, then a duplicate employee ID, then a duplicate card, then an expired
            // date.
            if (EmployeeCanEdit)
            {
                if (superPrivilege && !UserMessageBox.Confirm("特权卡即将转化为普通权限卡，是否继续？", "系统信息"))
                {
                    return;
                }
                if (doEmployee.haveSameEmployee(EmployeeID))
                {
                    UserMessageBox.Error("该工号已经被占用", "错误"); return;
                }
                // A card ID of 0, or superPrivilege, skips the duplicate-card check.
                if (!superPrivilege && CurrentEmployee.CardId != 0 && doEmployee.haveSameCardID(CurrentEmployee.CardId))
                {
                    UserMessageBox.Error("该卡号已经被占用", "错误"); return;
                }
                if (ExpirationDate < DateTime.Now)
                {
                    UserMessageBox.Error("有效期无效", "错误"); return;
                }
            }
            if (AddNew)
            {
                MakeChange = CurrentEmployee.Add();
            }
            else
            {
                MakeChange = CurrentEmployee.Edit();
            }
            // Fingerprints are sent only after the record has been added or edited successfully.
            if (MakeChange)
            {
                if (currentCombo.cacheFingerData.Count > 0)
                {
                    foreach (var m in currentCombo.cacheFingerData)
                    {
                        // Each cached entry sends its key as a finger ID, then its data in four
                        // blocks, so every value needs at least 512 bytes.
                        if (ComManagement.Instance.SendRequest<CmdAck>(new WriteFingerID((byte)m.Key,
                            currentCombo.personId)) == CmdAck.Success)
                        {
                            for (byte i = 0; i < 4; ++i)
                            {
                                byte[] block = new byte[128];
                                // For example, block i = 2 copies bytes 256 to 383 of the cached
                                // value.
                                Array.Copy(m.Value, i * 128, block, 0, 128);
                                if (ComManagement.Instance.SendRequest<CmdAck>(
                                    new WriteFingerData(i, block)) != CmdAck.Success)
                                {
                                    // On failure the method returns before clearing the cache, so
                                    // the dialog stays open with the data still cached.
                                    UserMessageBox.Info("下载指纹失败", "系统信息");
                                    return;
                                }
                            }
                        }
                        else
                        {
                            UserMessageBox.Info("下载指纹失败", "系统信息");
                            return;
                        }
                    }
                    // The cache is cleared before Close so that Close does not show its
                    // unsaved-fingerprint prompt.
                    currentCombo.cacheFingerData.Clear();
                }
                Close();
            }
            else
            {
                UserMessageBox.Info("操作失败", "系统信息");
            }
        }

        public override void Close()
        {
            if (currentCombo.cacheFingerData.Count > 0)
            {
                // If the user answers no, the method returns and the dialog stays open.
                if (!UserMessageBox.Confirm("您已经采集了新的指纹数据，保存请按否，选择是将不保存！", "系统信息"))
                {
                    return;
                }
                currentCombo.cacheFingerData.Clear();
            }
            base.Close();
        }

    }
}
