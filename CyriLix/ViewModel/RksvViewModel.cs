/*
 * Backs a dialog that asks the data service to create a collection, monthly or annual receipt.
 * Each command awaits its service call and only then sets DialogResult to true, so success is
 * reported after the call has finished. Cancel sets DialogResult to false. Every read of a command
 * property builds a new RelayCommand rather than reusing a stored one.
 */
using System;
using CyriLix.Interfaces;
using CyriLix.ViewModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;

namespace CyriLix.ViewModel
{
    public class RksvViewModel : ViewModelBase
    {
        #region fields

        /// <summary>
        /// Null until a receipt command completes or Cancel runs.
        /// </summary>
        private bool? _dialogResult;
        private readonly IHttpDataService _httpDataService;
        private readonly IFrameNavigationService _navigationService;


        #endregion

        #region overriden properties

        public bool? DialogResult
        {
            get => _dialogResult;
            set
            {
                _dialogResult = value;
                RaisePropertyChanged();
            }
        }

        public RelayCommand CollectionReceipt
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    // If the awaited call throws, the next line is never reached and DialogResult
                    // keeps its previous value.
                    await _httpDataService.CreateCollectionReceiptAsync();
                    DialogResult = true;
                });
            }
        }

        public RelayCommand MonthlyReceipt
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    // Same order as for the collection receipt: the monthly call must finish
                    // before the dialog reports success.
                    await _httpDataService.CrateMonthlyReceiptAsync();
                    DialogResult = true;
                });
            }
        }


        public RelayCommand AnnualReceipt
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    await _httpDataService.CreateAnnualReceiptAsync();
                    DialogResult = true;
                });
            }
        }

        public RelayCommand Cancel => new RelayCommand(() =>
        {
            DialogResult = false;
        });

        #endregion

        /// <summary>
        /// Both services come from the caller and are kept for the lifetime of the view model.
        /// </summary>
        public RksvViewModel(IFrameNavigationService navigation, IHttpDataService httpDataService)
        {
            _navigationService = navigation;
            _httpDataService = httpDataService;
        }
    }
}
