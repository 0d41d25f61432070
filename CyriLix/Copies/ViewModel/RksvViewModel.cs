using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using CyriLix.Interfaces;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace CyriLix.ViewModel
{
    /// <summary>
    /// Diese ViewModel beinhaltet die Aktionen die für den Dialog zur Bestimmung der
    /// RKSV-Belegarten.
    /// </summary>
    public class RksvViewModel : ViewModelBase
    {
        private bool? _dialogResult;
        private readonly IHttpDataService _httpDataService;
        private readonly IFrameNavigationService _navigationService;

        #region Properties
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
        /// Der eigenständigen Sammelbeleg wird erstellt beim Klick.
        /// </summary>
        [SuppressMessage("ReSharper", "ImplicitlyCapturedClosure")]
        public RelayCommand CollectionReceipt => new RelayCommand(async () =>
        {
            // DialogResult becomes true only after the request has completed; if the call throws,
            // it stays unchanged. Each read of these command properties builds a new RelayCommand.
            await _httpDataService.CreateCollectionReceiptAsync();
            DialogResult = true;
        });

        /// <summary>
        /// Der eigenständigen Monatsbeleg wird erstellt beim Klick.
        /// </summary>
        public RelayCommand MonthlyReceipt => new RelayCommand(async () =>
        {
            // Same order as the collection receipt: the monthly receipt is requested first, and
            // the result is set only afterwards.
            await _httpDataService.CrateMonthlyReceiptAsync();
            DialogResult = true;
        });

        /// <summary>
        /// Der eigenständigen Jahresbeleg wird erstellt beim Klick.
        /// </summary>
        public RelayCommand AnnualReceipt => new RelayCommand(async () =>
        {
            await _httpDataService.CreateAnnualReceiptAsync();
            DialogResult = true;
        });

        /// <summary>
        /// Schließt den Dialog ohne Aktion.
        /// </summary>
        public RelayCommand Cancel => new RelayCommand(() => DialogResult = false);
        #endregion


        public RksvViewModel(IFrameNavigationService navigation, IHttpDataService httpDataService)
        {
            _navigationService = navigation;
            _httpDataService = httpDataService;
        }
    }
}
