/*
 * Holds the state of a reversal dialog: the user enters a ReversalComment, and Accept closes the
 * dialog with DialogResult true only when that comment has visible text, while Cancel closes it
 * with false.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace CyriLix.ViewModel
{
    public class ReversalViewModel : ViewModelBase
    {
        #region Fields
        private bool? _dialogResult;
        private string _reversalComment;
        #endregion

        #region overridden properties
        /// <summary>
        /// Remains null until Accept or Cancel assigns it.
        /// </summary>
        public bool? DialogResult
        {
            get => _dialogResult;
            set
            {
                _dialogResult = value;
                RaisePropertyChanged();
            }
        }
        
        public string ReversalComment
        {
            get => _reversalComment;
            set
            {
                _reversalComment = value;
                RaisePropertyChanged();
            }
        }

        #endregion

        #region commands
        private RelayCommand _cancel;
        private RelayCommand _acceptDialog;

        public RelayCommand Cancel
        {
            get { return _cancel ?? (_cancel = new RelayCommand(() => { DialogResult = false; })); }
        }

        public RelayCommand Accept
        {
            get
            {
                return _acceptDialog ?? (_acceptDialog = new RelayCommand(() =>
                {
                    // A null, empty or whitespace-only comment keeps the dialog open and leaves
                    // DialogResult unchanged.
                    if (string.IsNullOrWhiteSpace(ReversalComment))
                        return;

                    DialogResult = true;
                }));
            }
        }
        #endregion
    }
}
