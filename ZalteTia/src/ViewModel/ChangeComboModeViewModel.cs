/*
 * Chooses between three device modes, shown as three bool properties, and stores the choice as the
 * nCard value in the cached settings. The constructor reads the cached value once: 1 selects
 * nModel, 2 selects nCombo, and any other value selects combo. Saving maps the flags back to 2, 1
 * or 0, writes that into the cache and sends the cached object with WriteNCard. If the device does
 * not acknowledge success, the cache is restored to the value read at construction.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using ZalteTia.Common;
using ZalteTia.Views;
using ZalteTia.DataInfo;
using System.Windows.Controls;
using ZalteTia.Module.Message;

namespace ZalteTia.ViewModel
{
    /// <summary>
    /// 组合模式设置
    /// </summary>
    public class ChangeComboModeViewModel : ChildWindowViewModelBase<ChangeComboMode>
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public ChangeComboModeViewModel():base("设置组合模式")
        {
         // ncard keeps the value seen when the window opened; doSaveCommand needs it to roll the
         // cache back after a failed write.
         ncard=CacheManagement.Instance.nCard.nCard;
            if(ncard==1)
            {
                nModel = true;
                return;
            }
            if (ncard == 2)
            {
                nCombo= true;
                return;
            }
            // Reached for every value other than 1 and 2, including 0, so an unknown stored value
            // is shown as combo.
            combo = true;
           
        }
        private DataInfo.EmployeeManagement doPri = new DataInfo.EmployeeManagement();
        private byte ncard;
        #region 验证列表
        private bool _combo;
        public bool combo
        {
            set
            {
                _combo = value;
                this.RaisePropertyChanged("combo");
            }
            get
            {
                return _combo;
            }
        }
        private bool _nModel;
        public bool nModel
        {
            set
            {
                _nModel = value;
                this.RaisePropertyChanged("nModel");

            }
            get
            {
                return _nModel;
            }
        }
        private bool _nCombo;

        public bool nCombo
        {
            set
            {
                _nCombo = value;
                this.RaisePropertyChanged("nCombo");
            }
            get
            {
                return _nCombo;
            }
        }
        #endregion
        #region 命令
        private RelayCommand _saveCommand;

        public RelayCommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    _saveCommand = new RelayCommand(doSaveCommand);
                }
                return _saveCommand;
            }
        }
        private void doSaveCommand()
        {
            // nCombo is tested before nModel, so if both flags are true the saved value is 2; with
            // both false the result is 0 whatever combo holds. Example: nModel true, nCombo false
            // gives 1.
            if(nCombo)
            {
                CacheManagement.Instance.nCard.nCard=2;
            }
            else if(nModel)
            {
                CacheManagement.Instance.nCard.nCard=1;
            }
            else
            {
                CacheManagement.Instance.nCard.nCard=0;
            }
            // The cache is changed first because WriteNCard is built from the cached object
            // itself, so the new value must already be in it.
            if (ComManagement.Instance.SendRequest<CmdAck>(new DataInfo.Package.OuputPackage.WriteNCard(CacheManagement.Instance.nCard)) == CmdAck.Success)
            {
                UserMessageBox.Info("保存成功", "系统信息");
                return;
            }
            UserMessageBox.Error("保存失败", "错误");
            // Example: opened with 2, user picks nModel, the write fails, and the cache goes from
            // 1 back to 2.
            CacheManagement.Instance.nCard.nCard = ncard;
        }




        #endregion
    }
}
