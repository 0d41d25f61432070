/*
 * Moves order items between the table the sales page is working on (ActiveLevelDetail) and a
 * chosen target table (ActiveTransferDetail), both held on the shared IHttpDataService.
 * ToTransferDetails fills TransferDetails for a level and opens the detail picker.
 * SelectTransferDetail or DetailSelectionChangedCommand then sets the target and loads its items
 * into ActiveTransferItems. The single and bulk transfer commands rewrite each item's TableId and
 * TableName, save it through SaveChangesToCompositeOrder and keep ActiveTransferItems in step.
 * After every move, the SalesPageViewModel from the ServiceLocator is refreshed in the same order:
 * UpdateOrders, CalcSum, then DelayedSum copied from Sum.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CyriLix.Interfaces;
using IxnoNo;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.Practices.ServiceLocation;

namespace CyriLix.ViewModel
{
    public class TransferViewModel : ViewModelBase
    {
        /// <summary>
        /// Command fields are filled on the first get and reused after that, so every binding gets
        /// the same instance.
        /// </summary>
        private RelayCommand<object> _transferOrderItem;

        private RelayCommand<object> _backTransferOrderItem;

        private RelayCommand _transferAllOrderItems;

        private RelayCommand _backTransferAllOrderItems;

        private RelayCommand<object> _toTransferDetails;

        private RelayCommand<object> _selectTransferDetail;

        private RelayCommand _cancelSelection;

        private RelayCommand _goBack;

        private readonly IFrameNavigationService _navigationService;

        private readonly IHttpDataService _httpDataService;

        /// <summary>
        /// Backs ActiveTransferItems: the items currently on the target table, as shown on the
        /// transfer screen.
        /// </summary>
        private ObservableCollection<CompositeOrderItem> _activeOrderItems;

        private RelayCommand<object> _detailSelectionChangedCommand;

        /// <summary>
        /// Unlike the other commands, a new instance is built on every get. It takes a Level, lists
        /// its details, makes the first detail the target table and loads that table's items.
        /// </summary>
        public RelayCommand<object> SelectTransferLevel
        {
            get
            {
                return
                    new RelayCommand<object>(async delegate (object param)
                    {
                        try
                        {
                            // Only an exact Level is accepted; null or any other type, subclasses
                            // included, leaves everything unchanged.
                            if (param == null || param.GetType() != typeof(Level)) return;

                            _httpDataService.ActiveTransferLevel = (Level)param;

                            TransferDetails = new ObservableCollection<LevelDetail>(_httpDataService.LevelDetails.Where(x => x.LevelId == _httpDataService.ActiveTransferLevel.Id));
                            // If the level has no details, indexing [0] throws and the catch ends
                            // the command, leaving ActiveTransferLevel set but the target and
                            // ActiveTransferItems as they were.
                            _httpDataService.ActiveTransferDetail = TransferDetails[0];

                            // All composite items are fetched and then filtered by the target's
                            // Id, so the list holds what already sits on the target table.
                            var tmpItems = await _httpDataService.GetCompositeOrderItems();
                            ActiveTransferItems = new ObservableCollection<CompositeOrderItem>(tmpItems.Where(x => x.TableId == _httpDataService.ActiveTransferDetail.Id));
                        }
                        catch (Exception)
                        {
                        }
                    });
            }
        }

        public ObservableCollection<CompositeOrderItem> ActiveTransferItems
        {
            get
            {
                return _activeOrderItems;
            }
            set
            {
                _activeOrderItems = value;
                RaisePropertyChanged(nameof(ActiveTransferItems));
            }
        }

        private ObservableCollection<LevelDetail> _transferDetails;

        public ObservableCollection<LevelDetail> TransferDetails
        {
            get
            {
                return _transferDetails;
            }
            set
            {
                _transferDetails = value;
                RaisePropertyChanged(nameof(TransferDetails));
            }
        }

        public RelayCommand<object> TransferOrderItem
        {
            get
            {
                return _transferOrderItem
                    ?? (_transferOrderItem = new RelayCommand<object>(ExecuteTransferOrderItem));
            }
        }

        /// <summary>
        /// Moves one item from the source table to the target, adds it to ActiveTransferItems and
        /// refreshes the sales page.
        /// </summary>
        void ExecuteTransferOrderItem(object parameter)
        {
            // Nothing happens when source and target are the same table, since the item would only
            // be saved back onto its own table.
            if (_httpDataService.ActiveTransferDetail.Id == _httpDataService.ActiveLevelDetail.Id) return;

            // The item must be exactly a CompositeOrderItem whose ProductName is not the empty
            // string; a null ProductName still passes this check.
            if (parameter == null || parameter.GetType() != typeof(CompositeOrderItem) ||
                (parameter as CompositeOrderItem)?.ProductName == String.Empty) return;

            var orderItem = (CompositeOrderItem)parameter;
            orderItem.TableId = _httpDataService.ActiveTransferDetail.Id;
            orderItem.TableName = _httpDataService.ActiveTransferDetail.Name;

            // The save comes before the sales refresh below, so UpdateOrders runs after the new
            // TableId has been stored.
            _httpDataService.SaveChangesToCompositeOrder(orderItem);

            // Only the target list is updated; this method keeps no source-side list of its own.
            ActiveTransferItems.Add(orderItem);

            var sales = ServiceLocator.Current.GetInstance<SalesPageViewModel>();
            sales.UpdateOrders();
            sales.CalcSum();
            // DelayedSum is copied after CalcSum so it takes the freshly computed Sum.
            sales.DelayedSum = sales.Sum;
        }

        public RelayCommand<object> BackTransferOrderItem
        {
            get
            {
                return _backTransferOrderItem
                       ?? (_backTransferOrderItem = new RelayCommand<object>(BackTransfer));
            }
        }

        public RelayCommand TransferAllOrderItems
        {
            get
            {
                return _transferAllOrderItems
                       ?? (_transferAllOrderItems = new RelayCommand(delegate
                       {
                           // Skipped when source equals target, or when _httpDataService.Orders
                           // holds nothing for the source table.
                           if (_httpDataService.ActiveTransferDetail.Id == _httpDataService.ActiveLevelDetail.Id ||
                               _httpDataService.Orders.Where(x => x.TableId == _httpDataService.ActiveLevelDetail.Id).ToList().Count == 0) return;
                            
                           // ToList takes a snapshot before any TableId changes, so the loop moves
                           // exactly the items found at the start, even though each rewritten item
                           // stops matching the filter.
                           foreach (var orderItem in _httpDataService.Orders.Where(x => x.TableId == _httpDataService.ActiveLevelDetail.Id).ToList())
                           {
                               orderItem.TableId = _httpDataService.ActiveTransferDetail.Id;
                               orderItem.TableName = _httpDataService.ActiveTransferDetail.Name;

                               _httpDataService.SaveChangesToCompositeOrder(orderItem);
                               ActiveTransferItems.Add(orderItem);
                           }
                           var sales = ServiceLocator.Current.GetInstance<SalesPageViewModel>();
                           sales.UpdateOrders();
                           sales.CalcSum();
                           sales.DelayedSum = sales.Sum;
                       }));
            }
        }

        public RelayCommand BackTransferAllOrderItems
        {
            get
            {
                return _backTransferAllOrderItems
                       ?? (_backTransferAllOrderItems = new RelayCommand(delegate
                       {
                           // Skipped when source equals target or the target list is empty.
                           if (_httpDataService.ActiveTransferDetail.Id == _httpDataService.ActiveLevelDetail.Id ||
                               ActiveTransferItems.Count == 0) return;

                           // Every item in ActiveTransferItems goes back, including items that
                           // were already on the target table when it was loaded, since the list
                           // is filled from all of the target's items.
                           foreach (var orderItem in ActiveTransferItems)
                           {
                               orderItem.TableId = _httpDataService.ActiveLevelDetail.Id;
                               orderItem.TableName = _httpDataService.ActiveLevelDetail.Name;

                               _httpDataService.SaveChangesToCompositeOrder(orderItem);
                           }

                           var sales = ServiceLocator.Current.GetInstance<SalesPageViewModel>();
                           sales.UpdateOrders();
                           sales.CalcSum();
                           sales.DelayedSum = sales.Sum;

                           // The list is replaced after the loop rather than cleared inside it,
                           // because changing the collection during foreach throws; the new
                           // collection also raises PropertyChanged.
                           ActiveTransferItems = new ObservableCollection<CompositeOrderItem>();
                       }));
            }
        }

        public RelayCommand<object> ToTransferDetails
        {
            get
            {
                return _toTransferDetails
                       ?? (_toTransferDetails = new RelayCommand<object>(param =>
                       {
                           // Expects param to be a non-empty List<LevelDetail>. Only the first
                           // entry's LevelId is read, so all entries are taken to be on one level,
                           // and an empty list throws at [0].
                           var main = ServiceLocator.Current.GetInstance<MainViewModel>();

                           var levelDetails = (List<LevelDetail>)param;

                           _httpDataService.ActiveTransferLevel =
                               _httpDataService.Levels.FirstOrDefault(x => x.Id == levelDetails[0].LevelId);
                           // Requires MainViewModel.ButtonsToolbarObjects to hold at least two
                           // entries; the one at index 1 is made visible before navigating.
                           main.ButtonsToolbarObjects[1].Visible = System.Windows.Visibility.Visible;
                           TransferDetails = new ObservableCollection<LevelDetail>(_httpDataService.LevelDetails.Where(x => x.LevelId == levelDetails[0].LevelId));
                           _navigationService.NavigateTo("TransferDetailSelect");

                       }));
            }
        }

        public RelayCommand<object> SelectTransferDetail
        {
            get
            {
                return _selectTransferDetail
                       ?? (_selectTransferDetail = new RelayCommand<object>(async delegate (object param)
                       {
                           // ActiveTransferLevel is taken from the chosen detail only when no
                           // level has been set yet.
                           if (_httpDataService.ActiveTransferLevel == null)
                               _httpDataService.ActiveTransferLevel =
                                   _httpDataService.Levels.FirstOrDefault(x => x.Id == ((LevelDetail)param).LevelId);

                           // With OnlyFirsrtUserCanServe on, a user other than Id 1 cannot pick a
                           // table that already holds an order from a different user. For example,
                           // user 3 choosing a table with an order by user 2 returns here with no
                           // change, while user 1 is never stopped.
                           if (_httpDataService.ActiveUser.Id != 1 &&
                               _httpDataService.CurrentConfig.OnlyFirsrtUserCanServe &&
                               _httpDataService.Orders.Any(x =>
                                   x.TableId == ((LevelDetail)param).Id && !(x.UserId == _httpDataService.ActiveUser.Id)))
                               return;

                           // The target is set only after the user check has passed.
                           _httpDataService.ActiveTransferDetail = (LevelDetail)param;

                           var tmpItems = await _httpDataService.GetCompositeOrderItems();
                           
                           ActiveTransferItems = new ObservableCollection<CompositeOrderItem>(tmpItems.Where(x => x.TableId == _httpDataService.ActiveTransferDetail.Id));

                           // Navigation happens after ActiveTransferItems is loaded, so the
                           // Transfer page opens with the target's items.
                           _navigationService.NavigateTo("Transfer");
                       }));
            }
        }

        public RelayCommand CancelSelection
        {
            get
            {
                return _cancelSelection
                      ?? (_cancelSelection = new RelayCommand(delegate
                      {
                          // The sales page is refreshed before leaving, so its totals reflect any
                          // moves made here.
                          var sales = ServiceLocator.Current.GetInstance<SalesPageViewModel>();
                          sales.UpdateOrders();
                          sales.CalcSum();
                          sales.DelayedSum = sales.Sum;

                          // SalesPageLayout 0 selects SalesPage; any other value selects
                          // SalesPageAlternate.
                          if (_httpDataService.CurrentConfig.SalesPageLayout == 0)
                              _navigationService.NavigateTo("SalesPage");
                          else
                              _navigationService.NavigateTo("SalesPageAlternate");
                          return;
                      }));
            }
        }

        public RelayCommand GoBack
        {
            get
            {
                return _goBack
                    ?? (_goBack = new RelayCommand(delegate
                    {
                        _navigationService.GoBack();
                    }));
            }
        }

        public RelayCommand<object> DetailSelectionChangedCommand
        {
            get
            {
                return _detailSelectionChangedCommand
                       ?? (_detailSelectionChangedCommand = new RelayCommand<object>(async delegate (object param)
                       {
                           // Makes the same target change as SelectTransferDetail, but without the
                           // user check and without navigating.
                           if (_httpDataService.ActiveTransferLevel == null)
                               _httpDataService.ActiveTransferLevel =
                                   _httpDataService.Levels.FirstOrDefault(x => x.Id == ((LevelDetail)param).LevelId);

                           _httpDataService.ActiveTransferDetail = (LevelDetail)param;

                           var tmpItems = await _httpDataService.GetCompositeOrderItems();
                           ActiveTransferItems = new ObservableCollection<CompositeOrderItem>(tmpItems.Where(x => x.TableId == _httpDataService.ActiveTransferDetail.Id));
                       }));
            }
        }

        /// <summary>
        /// Only the two services are stored. ActiveTransferItems and the target detail stay unset
        /// until a selection command loads them, so the transfer commands need a selection first.
        /// </summary>
        public TransferViewModel(IFrameNavigationService navigationService, IHttpDataService httpDataService)
        {
            _navigationService = navigationService;
            _httpDataService = httpDataService;
        }
        /// <summary>
        /// Mirror of ExecuteTransferOrderItem: with the same guards, it returns one item from the
        /// target list to the source table, refreshes the sales page and removes the item from
        /// ActiveTransferItems.
        /// </summary>
        void BackTransfer(object param)
        {
            if (_httpDataService.ActiveTransferDetail.Id == _httpDataService.ActiveLevelDetail.Id) return;

            if (param == null || param.GetType() != typeof(CompositeOrderItem) ||
                (param as CompositeOrderItem)?.ProductName == String.Empty) return;

            var orderItem = (CompositeOrderItem)param;
            orderItem.TableId = _httpDataService.ActiveLevelDetail.Id;
            orderItem.TableName = _httpDataService.ActiveLevelDetail.Name;

            _httpDataService.SaveChangesToCompositeOrder(orderItem);

            var sales = ServiceLocator.Current.GetInstance<SalesPageViewModel>();
            sales.UpdateOrders();
            sales.CalcSum();
            sales.DelayedSum = sales.Sum;

            // Remove matches through the item's Equals, so the item passed in must match an entry
            // in the list for it to disappear from the view.
            ActiveTransferItems.Remove(orderItem);
        }
    }
}
