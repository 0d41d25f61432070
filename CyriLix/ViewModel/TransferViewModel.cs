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
        private RelayCommand<object> _transferOrderItem;

        private RelayCommand<object> _backTransferOrderItem;

        private RelayCommand _transferAllOrderItems;

        private RelayCommand _backTransferAllOrderItems;

        private RelayCommand<object> _toTransferDetails;

        private RelayCommand<object> _selectTransferDetail;

        private RelayCommand _cancelSelection;

        private RelayCommand _goBack;

        private readonly IFrameNavigationService _navigationService;

        private readonly IHttpDataService _httpDataDataService;

        private ObservableCollection<CompositeOrderItem> _activeOrderItems;

        private RelayCommand<object> _detailSelectionChangedCommand;

        public RelayCommand<object> SelectTransferLevel
        {
            get
            {
                return
                    new RelayCommand<object>(async delegate (object param)
                    {
                        try
                        {
                            if (param == null || param.GetType() != typeof(Level)) return;

                            _httpDataDataService.ActiveTransferLevel = (Level)param;

                            TransferDetails = new ObservableCollection<LevelDetail>(_httpDataDataService.LevelDetails.Where(x => x.LevelId == _httpDataDataService.ActiveTransferLevel.Id));
                            _httpDataDataService.ActiveTransferDetail = TransferDetails[0];

                            var tmpItems = await _httpDataDataService.GetCompositeOrderItems();
                            ActiveTransferItems = new ObservableCollection<CompositeOrderItem>(tmpItems.Where(x => x.TableId == _httpDataDataService.ActiveTransferDetail.Id));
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

        void ExecuteTransferOrderItem(object parameter)
        {
            if (_httpDataDataService.ActiveTransferDetail.Id == _httpDataDataService.ActiveLevelDetail.Id) return;

            if (parameter == null || parameter.GetType() != typeof(CompositeOrderItem) ||
                (parameter as CompositeOrderItem)?.ProductName == String.Empty) return;

            var tmpItem = (CompositeOrderItem)parameter;
            tmpItem.TableId = _httpDataDataService.ActiveTransferDetail.Id;
            tmpItem.TableName = _httpDataDataService.ActiveTransferDetail.Name;

            _httpDataDataService.SaveChangesToCompositeOrder(tmpItem);

            ActiveTransferItems.Add(tmpItem);

            var sales = ServiceLocator.Current.GetInstance<SalesPageViewModel>();
            sales.UpdateOrders();
            sales.CalcSum();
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
                           if (_httpDataDataService.ActiveTransferDetail.Id == _httpDataDataService.ActiveLevelDetail.Id ||
                               _httpDataDataService.Orders.Where(x => x.TableId == _httpDataDataService.ActiveLevelDetail.Id).ToList().Count == 0) return;
                            
                           foreach (var orderItem in _httpDataDataService.Orders.Where(x => x.TableId == _httpDataDataService.ActiveLevelDetail.Id).ToList())
                           {
                               orderItem.TableId = _httpDataDataService.ActiveTransferDetail.Id;
                               orderItem.TableName = _httpDataDataService.ActiveTransferDetail.Name;

                               _httpDataDataService.SaveChangesToCompositeOrder(orderItem);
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
                           if (_httpDataDataService.ActiveTransferDetail.Id == _httpDataDataService.ActiveLevelDetail.Id ||
                               ActiveTransferItems.Count == 0) return;

                           foreach (var orderItem in ActiveTransferItems)
                           {
                               orderItem.TableId = _httpDataDataService.ActiveLevelDetail.Id;
                               orderItem.TableName = _httpDataDataService.ActiveLevelDetail.Name;

                               _httpDataDataService.SaveChangesToCompositeOrder(orderItem);
                           }

                           var sales = ServiceLocator.Current.GetInstance<SalesPageViewModel>();
                           sales.UpdateOrders();
                           sales.CalcSum();
                           sales.DelayedSum = sales.Sum;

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
                           var main = ServiceLocator.Current.GetInstance<MainViewModel>();

                           var send = (List<LevelDetail>)param;

                           _httpDataDataService.ActiveTransferLevel =
                               _httpDataDataService.Levels.FirstOrDefault(x => x.Id == send[0].LevelId);
                           main.ButtonsToolbarObjects[1].Visible = System.Windows.Visibility.Visible;
                           TransferDetails = new ObservableCollection<LevelDetail>(_httpDataDataService.LevelDetails.Where(x => x.LevelId == send[0].LevelId));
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
                           if (_httpDataDataService.ActiveTransferLevel == null)
                               _httpDataDataService.ActiveTransferLevel =
                                   _httpDataDataService.Levels.FirstOrDefault(x => x.Id == ((LevelDetail)param).LevelId);

                           if (_httpDataDataService.ActiveUser.Id != 1 &&
                               _httpDataDataService.CurrentConfig.OnlyFirsrtUserCanServe &&
                               _httpDataDataService.Orders.Any(x =>
                                   x.TableId == ((LevelDetail)param).Id && !(x.UserId == _httpDataDataService.ActiveUser.Id)))
                               return;

                           _httpDataDataService.ActiveTransferDetail = (LevelDetail)param;

                           var tmpItems = await _httpDataDataService.GetCompositeOrderItems();
                           
                           ActiveTransferItems = new ObservableCollection<CompositeOrderItem>(tmpItems.Where(x => x.TableId == _httpDataDataService.ActiveTransferDetail.Id));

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
                          var sales = ServiceLocator.Current.GetInstance<SalesPageViewModel>();
                          sales.UpdateOrders();
                          sales.CalcSum();
                          sales.DelayedSum = sales.Sum;

                          if (_httpDataDataService.CurrentConfig.SalesPageLayout == 0)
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
                           if (_httpDataDataService.ActiveTransferLevel == null)
                               _httpDataDataService.ActiveTransferLevel =
                                   _httpDataDataService.Levels.FirstOrDefault(x => x.Id == ((LevelDetail)param).LevelId);

                           _httpDataDataService.ActiveTransferDetail = (LevelDetail)param;

                           var tmpItems = await _httpDataDataService.GetCompositeOrderItems();
                           ActiveTransferItems = new ObservableCollection<CompositeOrderItem>(tmpItems.Where(x => x.TableId == _httpDataDataService.ActiveTransferDetail.Id));
                       }));
            }
        }

        public TransferViewModel(IFrameNavigationService navigationService, IHttpDataService httpDataDataService)
        {
            _navigationService = navigationService;
            _httpDataDataService = httpDataDataService;
        }
        void BackTransfer(object param)
        {
            if (_httpDataDataService.ActiveTransferDetail.Id == _httpDataDataService.ActiveLevelDetail.Id) return;

            if (param == null || param.GetType() != typeof(CompositeOrderItem) ||
                (param as CompositeOrderItem)?.ProductName == String.Empty) return;

            var tmpItem = (CompositeOrderItem)param;
            tmpItem.TableId = _httpDataDataService.ActiveLevelDetail.Id;
            tmpItem.TableName = _httpDataDataService.ActiveLevelDetail.Name;

            _httpDataDataService.SaveChangesToCompositeOrder(tmpItem);

            var sales = ServiceLocator.Current.GetInstance<SalesPageViewModel>();
            sales.UpdateOrders();
            sales.CalcSum();
            sales.DelayedSum = sales.Sum;

            ActiveTransferItems.Remove(tmpItem);
        }
    }
}
