using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.Windows;

namespace CyriLix.ViewModel
{
    /// <summary>
    /// View Model für die Reversal View (Rücknahmekommentar)
    /// </summary>
    public class ReversalViewModel : ViewModelBase
    {

        /// <summary>
        /// Stays null until Cancel or Accept sets it; false means cancelled, true means accepted
        /// with a comment.
        /// </summary>
        private bool? _dialogResult;
        private string _reversalComment;
        private RelayCommand _cancel;
        private RelayCommand _acceptDialog;

        #region Properties
        /// <summary>
        /// Diese Variable wird benutzt um die DialogResult zu bestimmen falls der Dialog abgebrochen oder angenommen wurde
        /// </summary>
        public bool? DialogResult
        {
            get => _dialogResult;
            set
            {
                _dialogResult = value;
                RaisePropertyChanged(nameof(DialogResult));
            }
        }

        /// <summary>
        /// Variable für den Storno-Kommentar
        /// </summary>
        public string ReversalComment
        {
            get => _reversalComment;
            set
            {
                _reversalComment = value;
                RaisePropertyChanged(nameof(ReversalComment));
            }
        }

        /// <summary>
        /// Created on first access and cached, so every binding gets the same command instance.
        /// </summary>
        public RelayCommand Cancel => _cancel ?? (_cancel = new RelayCommand(() => DialogResult = false));

        public RelayCommand Accept => _acceptDialog ?? (_acceptDialog = new RelayCommand(() =>
        {
            // A null, empty or whitespace-only comment leaves DialogResult unchanged, so accepting
            // is only possible with real text.
            if (string.IsNullOrWhiteSpace(ReversalComment)) return;
            DialogResult = true;
        }));
        #endregion
    }
}
