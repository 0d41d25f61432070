/*
 * Builds the list of tables that still have unpaid orders, with a total per table and an overall
 * Sum. Refresh loads all composite order items and level details. For each TableName among orders
 * with TableId -5000, it adds a pseudo detail with Id -5000. It then places the default collection
 * view over the result, with UnpaidFilters as its filter. Orders and LevelDetails are static, so
 * every instance shares the data loaded last.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using CyriLix.Interfaces;
using CyriLix.Utility;
using IxnoNo;
using IxnoNo.Messages;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace CyriLix.ViewModel
{
    public class UnpaidDetailsViewModel : ViewModelBase
    {
        public ICollectionView UnpaidDetailsView { get; set; }

        private string _sum;

        public bool UnpaidFilters(object item)
        {
            var itemLevelDetail = (LevelDetail)item;
            // A detail with Id -5000 matches only orders that have TableId -5000 and its own
            // TableName. Any other detail matches on TableId or on TableName, so an order whose
            // name equals the detail's name counts even under another Id.
            var hasDetail = Orders.Any(x => itemLevelDetail.Id == -5000 ? x.TableId == -5000 && x.TableName == itemLevelDetail.Name : (x.TableId == itemLevelDetail.Id || x.TableName == itemLevelDetail.Name));

            // As a side effect, the filter writes the matched FullPrice total into UnpaidDetail,
            // replacing the total set in Refresh; details with no match get 0.
            itemLevelDetail.UnpaidDetail = hasDetail ? Orders.Where(x => itemLevelDetail.Id == -5000 ? x.TableId == -5000 && x.TableName == itemLevelDetail.Name : (x.TableId == itemLevelDetail.Id || x.TableName == itemLevelDetail.Name)).Sum(y => y.FullPrice) : 0;

            return hasDetail;
        }

        public string Sum
        {
            get
            {
                return _sum ?? (_sum = string.Empty);
            }
            set
            {
                _sum = value;
                RaisePropertyChanged("Sum");
            }
        }

        public RelayCommand Close
        {
            get
            {
                return new RelayCommand(() =>
                {
                    MessengerInstance.Send(new CloseWindowMessage("Unpaid"));
                });
            }
        }

        private static ObservableCollection<CompositeOrderItem> Orders { get; set; }
        private static ObservableCollection<LevelDetail> LevelDetails { get; set; } 

        private readonly IHttpDataService _httpDataService;
        public UnpaidDetailsViewModel(IHttpDataService httpDataService)
        {
            _httpDataService = httpDataService;
            // Constructors cannot await, so Refresh is handed to RunSync.
            AsyncHelpers.RunSync(Refresh);
        }

        public async Task Refresh()
        {
            Orders = new ObservableCollection<CompositeOrderItem>(await _httpDataService.GetCompositeOrderItems());
            LevelDetails = new ObservableCollection<LevelDetail>(await _httpDataService.GetLevelDetailsAsync());

            // Orders with TableId -5000 are grouped by TableName; for example, three orders named
            // T1 become one detail whose UnpaidDetail is the sum of their FullPrice.
            foreach (var grouping in Orders.Where(order => order.TableId == -5000).ToArray().GroupBy(x => x.TableName))
            {
                LevelDetails.Add(new LevelDetail
                {
                    Id = -5000,
                    Name = grouping.Key,
                    UnpaidDetail = grouping.Sum(x => x.FullPrice),
                    Description = "Terminal Bestellung",
                });
            }

            UnpaidDetailsView = CollectionViewSource.GetDefaultView(LevelDetails); 

            UnpaidDetailsView.Filter = UnpaidFilters;
            UnpaidDetailsView.Refresh();
            // F uses the current culture's separator and default decimal digits, so 12.5 becomes
            // 12.50 under en-US and 12,50 under de-DE.
            Sum = Orders.Sum(x => x.FullPrice).ToString("F", System.Globalization.CultureInfo.CurrentCulture);
        }
    }
}
