/*
 * Backs the ShowMessage dialog: the constructor stores text, title and icon and picks which
 * buttons are visible from the UserMessageType. Warning shows the yes/no pair, Waiting shows
 * neither, and every other type shows only OK. The yes command sets the public bSelectedYes flag
 * and then closes the window, so code holding this view model can read the flag afterwards to
 * learn whether yes was chosen.
 */
using ZalteTia.Common;
using GalaSoft.MvvmLight.Command;
using System.Windows;
using ZalteTia.Module.Message.Views;
using ZalteTia.Module.Message.Dialog;

namespace ZalteTia.Module.Message.ViewModels {
    public class ShowMessageViewModel : ChildWindowViewModelBase<ShowMessage> {
        private string _content;
        private string _icon;
        private Visibility _bshowOk;
        private string title;
        private UserMessageType type;
        private Visibility _bshowYesOrNo;
        private RelayCommand _yesButtonCommand;
        /// <summary>
        /// Only yesButtonClick sets this to true within this class, so closing the window any other
        /// way leaves it false.
        /// </summary>
        public bool bSelectedYes = false;
        public ShowMessageViewModel(string content, string title, string icon, UserMessageType type) {
            this.title = title;
            Content = content;
            Icon = icon;
            this.type = type;
            // Exactly one of the two visibilities changes per branch, except Waiting, which
            // collapses both button sets.
            if (type == UserMessageType.Warning) {
                BShowOk = Visibility.Collapsed;
                BShowYewOrNo = Visibility.Visible;
            } else if (type == UserMessageType.Waiting) {
                BShowOk = Visibility.Collapsed;
                BShowYewOrNo = Visibility.Collapsed;
            } else {
                BShowOk = Visibility.Visible;
                BShowYewOrNo = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The title is fixed at construction, and no change notification is raised for it.
        /// </summary>
        public override string Title {
            get {
                return title;
            }
        }

        public string Content {
            get {
                return _content;
            }
            set {
                _content = value;
                RaisePropertyChanged("Content");
            }
        }

        public string Icon {
            get {
                return _icon;
            }
            set {
                _icon = value;
                RaisePropertyChanged("Icon");
            }
        }

        public Visibility BShowOk {
            get {
                return _bshowOk;
            }
            set {
                _bshowOk = value;
                RaisePropertyChanged("BShowOk");
            }
        }

        public Visibility BShowYewOrNo {
            get {
                return _bshowYesOrNo;
            }
            set {
                _bshowYesOrNo = value;
                RaisePropertyChanged("BShowYewOrNo");
            }
        }

        /// <summary>
        /// The command is created on the first read and then reused, so every binding gets the same
        /// instance.
        /// </summary>
        public RelayCommand YesButtonCommand {
            get {
                if (_yesButtonCommand == null) {
                    _yesButtonCommand = new RelayCommand(yesButtonClick);
                }
                return _yesButtonCommand;
            }
        }

        private void yesButtonClick() {
            // The flag is set before Close so that it is already true by the time the window
            // closes.
            bSelectedYes = true;
            this.Close();
        }
    }
}
