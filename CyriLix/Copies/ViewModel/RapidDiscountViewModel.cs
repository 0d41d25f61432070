using System;
using System.Collections.ObjectModel;
using CyriLix.Interfaces;
using IxnoNo;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using System.Linq;
using System.Windows;
using MessageBox = System.Windows.MessageBox;

/*
 *  Diese Klasse enthält alle Methoden die für das Setzen der Rabatte pro Einzelartikel oder die
 *  ganze Rechnung zuständig sind.
 *  Es enthält den grundlegenden Zugriff auf den HttpDataService um auf die Datenbank zugreifen zu 
 *  können.
 */

namespace CyriLix.ViewModel
{
    public class RapidDiscountViewModel : ViewModelBase
    {
        private ObservableCollection<Discount> _availableDiscounts;
        private bool _discountEntireReceipt;
        private bool? _dialogResult;
        private RelayCommand<object> _acceptDiscount;
        private RelayCommand _setDiscountType;
        private RelayCommand _cancel;
        private readonly IHttpDataService _httpDataService;


        //******************************************************************************************//

        #region Properties
        /// <summary>
        /// Eine Referenz auf die Sales-ViewModel wird in der Schnellrabatt ViewModel verwaltet.
        /// </summary>
        public SalesPageViewModel Sales { get; set; }

        /// <summary>
        /// Die Rabatte die der angemeldete Nutzer auswählen kann.
        /// </summary>
        public ObservableCollection<Discount> AvailableDiscounts
        {
            get => _availableDiscounts ?? (_availableDiscounts = new ObservableCollection<Discount>());
            set
            {
                _availableDiscounts = value;
                RaisePropertyChanged(nameof(AvailableDiscounts));
            }
        }

        /// <summary>
        /// Hier wird bei Einstellung registriert ober der Rabatt für die gesamt Bestellung angewendet
        /// wird oder nur für den ausgewälten Einzelartikel.
        /// </summary>
        public bool DiscountEntireReceipt
        {
            get => _discountEntireReceipt;
            set
            {
                _discountEntireReceipt = value;
                RaisePropertyChanged(nameof(DiscountEntireReceipt));
            }
        }

        /// <summary>
        /// Hier wird verwaltet ob der Schnellrabatt Dialog mit der Accept oder Cancel-Butted verlassen wurde.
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
        #endregion

        //******************************************************************************************//

        #region Commands

        /// <summary>
        /// Akzeptiert die getroffene Auswahl zur Rabatthöhe sowie des anzuwendenden Teils und wendet den
        /// Rabatt auf dem System an.
        /// Das Setzen der Rabatte sieht vereinfacht wie folgt aus:
        /// 
        ///     isDiscountEntireReceipt -> yes
        ///         -> isPercentual         -> yes
        ///             - DiscountValue == 100f? (Gratisartikel erstellen ohne Happy Hour Preisprüfung)
        ///             - Alle Artikel in der Bestellung werden durchgegangen und der Rabatt pro Artikel errechnet und gespeichert
        ///   -> no
        ///         -> isPercentual         -> yes
        ///             - Wert wird von Einzelartikel abgezogen (Happy Hour Preisgenze überprüft)
        /// </summary>
        public RelayCommand<object> AcceptDiscount => _acceptDiscount ?? (_acceptDiscount = new RelayCommand<object>(
            async param =>
            {
                if (!DiscountEntireReceipt && Sales.ActiveOrderItem.Id == 0) return;
                var chosenDiscount = (Discount)param;

                if (chosenDiscount.IsPercentualDiscount) // Wenn Rabatt-Typ Prozent
                {
                    float discountMultiplier;
                    if (DiscountEntireReceipt) // Wenn Gesamte Bestellung Rabattiert wird sollen.
                    {
                        if (_httpDataService.ActiveUser.Discount < chosenDiscount.DiscountValue) // Wenn der freigegebene Rabat für den Nutzer übterschritten wird, MessageBox anzeigen. 
                        {
                            MessageBox.Show("Der gewählte Rabat übersteigt den maximalen Rabatwert für diesen Nutzer");
                            return;
                        }

                        if (chosenDiscount.DiscountValue == 100f) //Wenn Rabatt 100% ist soll ein Gratisartikel erstellt werden. 
                        {
                            foreach (var orderItem in Sales.ShoppingCartView.Cast<CompositeOrderItem>().ToList())
                            {
                                if (orderItem.CategoryId < 0) continue; // New Item -> Skip
                                orderItem.ProductDiscount = orderItem.ProductPrice; // Das bedeutet der geamte Preis wird als Rabatt abgezogen
                                orderItem.ProductPrice = 0.0f; //Artikel wird auf 0€ gesetzt, da im Preis schon der Rabatt eingerechnet wird.
                                orderItem.ProductName += " -" + chosenDiscount.DiscountValue + "% " + chosenDiscount.DiscountName; //Bezeichnung vom Artikel wird um Rabatt: x erweitert.
                                await _httpDataService.SaveChangesToCompositeOrder(orderItem);
                            }
                        }
                        else //Allgemeiner Rabatt wird durchgeführt.
                        {
                            discountMultiplier = 1f - (chosenDiscount.DiscountValue / 100f); // 30% Rabat => (1 - (30 / 100f) => 1 - 0.3 => 0.7
                            foreach (var orderItem in Sales.ShoppingCartView.Cast<CompositeOrderItem>().ToList())
                            {
                                if (orderItem.CategoryId < 0) continue; // New Item -> Skip
                                var product = await _httpDataService.GetProductById(orderItem.ProductId);
                                float happyHourPrice = product.HappyHourPrice; // Artikel Preis in der Happy Hour
                                float newProductPrice = orderItem.ProductPrice * discountMultiplier;
                                if (newProductPrice < happyHourPrice) continue;
                                orderItem.ProductDiscount = orderItem.ProductPrice - newProductPrice;
                                var priceString = newProductPrice.ToString("N2");
                                orderItem.ProductPrice = float.Parse(priceString);
                                orderItem.ProductName += " -" + chosenDiscount.DiscountValue + "%" + chosenDiscount.DiscountName;
                                await _httpDataService.SaveChangesToCompositeOrder(orderItem);
                            }
                        }
                    }
                    else //Rabattierung einzel Artikel
                    {
                        if (_httpDataService.ActiveUser.Discount < chosenDiscount.DiscountValue) // Wenn der freigegebene Rabat für den Nutzer übterschritten wird, MessageBox anzeigen.
                        {
                            MessageBox.Show("Der gewählte Rabat übersteigt den maximalen Rabatwert für diesen Nutzer");
                            return;
                        }

                        if (Sales.ActiveOrderItem.CategoryId < 0) return; // New Item -> Skip


                        var rounded = (float)Math.Round(1f - chosenDiscount.DiscountValue / 100f, 2);
                        discountMultiplier = (float)Math.Round(Sales.ActiveOrderItem.ProductPrice * rounded, 2); // 20% Rabat => 1 - (20 / 100f) => 0.8 * Preis
                        float happyHourPrice = (await _httpDataService.GetProductById(Sales.ActiveOrderItem.ProductId)).HappyHourPrice;

                        if (discountMultiplier < happyHourPrice) { return; }
                        var priceString = discountMultiplier.ToString("N2");
                        Sales.ActiveOrderItem.ProductDiscount = Sales.ActiveOrderItem.ProductPrice - discountMultiplier;
                        Sales.ActiveOrderItem.ProductPrice = float.Parse(priceString);
                        Sales.ActiveOrderItem.ProductName += " -" + chosenDiscount.DiscountValue + "% " + chosenDiscount.DiscountName; //Bezeichnung vom Artikel wird um Rabatt: x erweitert.
                        await _httpDataService.SaveChangesToCompositeOrder(Sales.ActiveOrderItem);
                    }
                }

                Sales.ShoppingCartView.Refresh();
                Sales.CalcSum();
                DialogResult = true; //Schließe Dialog ab.
            }));

        public RelayCommand SetDiscountType => _setDiscountType ?? (_setDiscountType = new RelayCommand(() => { }));

        /// <summary>
        /// Bricht den Schnellrabatt Dialog ab
        /// </summary>
        public RelayCommand Cancel => _cancel ?? (_cancel = new RelayCommand(() => DialogResult = false));
        #endregion


        //******************************************************************************************//

        #region Constructor

        public RapidDiscountViewModel(SalesPageViewModel sales, IHttpDataService httpDataService)
        {
            Sales = sales;
            _httpDataService = httpDataService;
            AvailableDiscounts = _httpDataService.Discounts;
        }
        #endregion

    }
}
