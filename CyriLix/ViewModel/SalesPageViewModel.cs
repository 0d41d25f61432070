/*
 * Drives the sales screen. It exposes filtered collection views over the orders, areas, categories
 * and products held by the shared IHttpDataService, plus commands that add products, cancel items,
 * split, transfer and pay. Choosing an area refilters the categories and makes the first visible
 * one active, and that in turn refilters the products. Changes to order items go through the data
 * service and end in CalcSum, which recomputes Sum and CountProducts from the filtered cart view.
 * Dialogs are raised by sending messenger messages, and their State is read right after Send
 * returns. Layout sizes are loaded per user at construction, adjusted by the plus/minus commands
 * and written back as XML by SaveUi.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using CyriLix.Interfaces;
using CyriLix.Utility;
using IxnoNo.Messages;
using IxnoNo;
using IxnoNo.Wrappers;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using CyriLix.Model;
using GalaSoft.MvvmLight.Ioc;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Practices.ServiceLocation;
using Newtonsoft.Json;
using ChainedProduct = IxnoNo.ChainedProduct;
using Product = IxnoNo.Product;

namespace CyriLix.ViewModel
{
    /// <summary>
    ///     This class contains properties that the main View can data bind to.
    ///     <para>
    ///         Use the <strong>mvvminpc</strong> snippet to add bindable properties to this ViewModel.
    ///     </para>
    ///     <para>
    ///         You can also use Blend to data bind with the tool's support.
    ///     </para>
    ///     <para>
    ///         See http://www.galasoft.ch/mvvm/getstarted
    ///     </para>
    /// </summary>
    public class SalesPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Each of these sub-view-model properties resolves through the ServiceLocator on every
        /// read instead of caching the result. So when ExecuteSelectProduct unregisters and
        /// re-registers a view model in SimpleIoc, the next read returns the newly created
        /// instance.
        /// </summary>
        public QuantitySelectMvvmViewModel QuantityVm
        {
            get { return ServiceLocator.Current.GetInstance<QuantitySelectMvvmViewModel>(); }
        }

        public AdditionViewModel Additions
        {
            get { return ServiceLocator.Current.GetInstance<AdditionViewModel>(); }
        }

        public PluMvvmViewModel Plu
        {
            get { return ServiceLocator.Current.GetInstance<PluMvvmViewModel>(); }
        }

        public MiscProductViewModel MiscVm
        {
            get { return ServiceLocator.Current.GetInstance<MiscProductViewModel>(); }
        }

        public VariablePriceViewModel VariablePrice
        {
            get { return ServiceLocator.Current.GetInstance<VariablePriceViewModel>(); }
        }

        public OrderPropertiesViewModel OrderProperties
        {
            get { return ServiceLocator.Current.GetInstance<OrderPropertiesViewModel>(); }
        }

        public SelectMultiplePluViewModel MultiplePlu
        {
            get { return ServiceLocator.Current.GetInstance<SelectMultiplePluViewModel>(); }
        }

        public RapidDiscountViewModel QuickDiscount
        {
            get { return ServiceLocator.Current.GetInstance<RapidDiscountViewModel>(); }
        }

        public ReversalViewModel ReversalVm
        {
            get { return ServiceLocator.Current.GetInstance<ReversalViewModel>(); }
        }

        public SplitPaymentViewModel SplitVm
        {
            get { return ServiceLocator.Current.GetInstance<SplitPaymentViewModel>(); }
        }

        public TransferViewModel TransferVm
        {
            get { return ServiceLocator.Current.GetInstance<TransferViewModel>(); }
        }

        public SupplementViewModel SupplementVm
        {
            get { return ServiceLocator.Current.GetInstance<SupplementViewModel>(); }
        }

        public BillingViewModel Billing
        {
            get { return ServiceLocator.Current.GetInstance<BillingViewModel>(); }
        }

        /// <summary>
        /// Read straight from the data service's current configuration on every access, so no
        /// change notification is raised when that configuration changes.
        /// </summary>
        public bool DisableAreaChange
        {
            get { return _httpDataService.CurrentConfig.DisableAreaChange; }
        }

        /// <summary>
        /// Times one press on the cart. ExecuteShoppingCartMouseDown starts it, and
        /// ExecuteShoppingCartMouseUp stops it and measures it to tell a long press from a click.
        /// The mouse-up and header-click handlers reset it so that each press starts from zero.
        /// </summary>
        private readonly Stopwatch _mouseDownTimer;
        /// <summary>
        /// Per-user layout settings, filled by OnUiSetupLoaded. SetUi, SaveUi and CancelUi all read
        /// or write this object, so it must be assigned before any of them runs.
        /// </summary>
        private UserSettings _uiValues;
        /// <summary>
        ///     The <see cref="ActiveCategory" /> property's name.
        /// </summary>
        private Category _activeCategory;

        /// <summary>
        ///     The <see cref="OrderCaption" /> property's name.
        /// </summary>
        private string _orderCaption;

        /// <summary>
        ///     The <see cref="ReseatCaption" /> property's name.
        /// </summary>
        private string _reseatCaption;

        /// <summary>
        ///     The <see cref="EnableInput" /> property's name.
        /// </summary>
        private bool _enableInput;

        /// <summary>
        ///     The <see cref="MultipleSelectProduct" /> property's name.
        /// </summary>
        private Product _multipleSelectProduct;

        /// <summary>
        ///     The <see cref="ToAddProductCount" /> property's name.
        /// </summary>
        private int _toAddProductCount;

        /// <summary>
        ///     The <see cref="IDialogCoordinator" /> instance.
        /// </summary>
        public IDialogCoordinator Coordinator { get; }

        /// <summary>
        /// Backing fields for the customizing panels and layout sizes. The constructor gives them
        /// defaults, and SetUi then overwrites the sizes with the stored user settings.
        /// </summary>
        private Visibility _productCustomizing;
        private Visibility _categoriesCustomizing;
        private Visibility _shoppingCartCustomizing;
        private float _quickFunctionsHeight;
        private float _receiptFontSize;
        private float _receiptHeight;
        private float _receiptWidth;
        private float _categoryFontSize;
        private float _categoryWidth;
        private float _categoryHeight;
        private Visibility _quickSettingsVisibility;
        private object _background;

        /// <summary>
        /// Filtered view over _httpDataService.Orders. SeperateProducts, ClearOrderItems and
        /// UpdateOrders replace it with a new default view, and each of them must reattach
        /// ShoppingCartFilter because the new view starts without a filter.
        /// </summary>
        public ICollectionView ShoppingCartView
        {
            get { return _shoppingCartView; }
            set
            {
                _shoppingCartView = value;
                RaisePropertyChanged("ShoppingCartView");
            }
        }

        /// <summary>
        /// Keeps only the order items that belong to the active level detail. For an Id of -125, or
        /// any Id of -5000 or below, items are matched by TableName against the level detail's
        /// Name; for every other Id they are matched by TableId. For example, Id -6000 with Name X
        /// shows items whose TableName is X, while Id 12 shows items with TableId 12. The cast
        /// assumes every entry in Orders is a CompositeOrderItem.
        /// </summary>
        public bool ShoppingCartFilter(object item)
        {
            CompositeOrderItem orderItem = (CompositeOrderItem)item;
            if (_httpDataService.ActiveLevelDetail.Id == -125)
            {
                return orderItem.TableName.Equals(_httpDataService.ActiveLevelDetail.Name);
            }

            if (_httpDataService.ActiveLevelDetail.Id <= -5000)
            {
                return orderItem.TableName.Equals(_httpDataService.ActiveLevelDetail.Name);
            }
            else
            {
                return orderItem.TableId == _httpDataService.ActiveLevelDetail.Id;
            }
        }

        /// <summary>
        /// Never returns null: a null stored by the setter, as ExecuteSelectCategory can store, is
        /// replaced by an empty Category on the next read. Setting this property refreshes
        /// ProductsView so that ProductsFilter sees the new Id. The null-conditional call covers
        /// the constructor, which sets this property before ProductsView exists.
        /// </summary>
        public Category ActiveCategory
        {
            get { return _activeCategory ?? (_activeCategory = new Category()); }

            set
            {
                _activeCategory = value;
                RaisePropertyChanged("ActiveCategory");
                ProductsView?.Refresh();
            }
        }

        public string OrderCaption
        {
            get { return _orderCaption; }
            set
            {
                _orderCaption = value;
                RaisePropertyChanged("OrderCaption");
            }
        }

        public string ReseatCaption
        {
            get { return _reseatCaption; }
            set
            {
                _reseatCaption = value;
                RaisePropertyChanged("ReseatCaption");
            }
        }

        public bool EnableInput
        {
            get { return _enableInput; }
            set
            {
                _enableInput = value;
                RaisePropertyChanged("EnableInput");
            }
        }

        /// <summary>
        /// Set from outside this class. ExecuteCategoryScrollDown compares the category offset
        /// against CategoriesScrollableHeight to stop stepping past the end.
        /// </summary>
        public double CategoriesScrollableHeight { get; set; }
        public double ProductsScrollableHeight { get; set; }

        public Product MultipleSelectProduct
        {
            // Lazily creates an empty Product, so bindings never read null.
            get { return _multipleSelectProduct ?? (_multipleSelectProduct = new Product()); }

            set
            {
                _multipleSelectProduct = value;
                RaisePropertyChanged("MultipleSelectProduct");
            }
        }

        public int ToAddProductCount
        {
            get { return _toAddProductCount; }

            set
            {
                _toAddProductCount = value;
                RaisePropertyChanged("ToAddProductCount");
            }
        }

        /// <summary>
        /// Copy of the data service's product chains, taken once in the constructor. SelectProduct
        /// looks up the chained products of a holding-set product here by MasterId.
        /// </summary>
        public List<ChainedProduct> ProductChains { get; }

        public Visibility ProductCustomizing
        {
            get { return _productCustomizing; }
            set
            {
                _productCustomizing = value;
                RaisePropertyChanged("ProductCustomizing");
            }
        }

        public Visibility CategoriesCustomizing
        {
            get { return _categoriesCustomizing; }
            set
            {
                _categoriesCustomizing = value;
                RaisePropertyChanged("CategoriesCustomizing");
            }
        }

        public Visibility ShoppingCartCustomizing
        {
            get { return _shoppingCartCustomizing; }
            set
            {
                _shoppingCartCustomizing = value;
                RaisePropertyChanged("ShoppingCartCustomizing");
            }
        }


        public float QuickFunctionsHeight
        {
            get { return _quickFunctionsHeight; }
            set
            {
                _quickFunctionsHeight = value;
                RaisePropertyChanged("QuickFunctionsHeight");
            }
        }


        public float ReceiptFontSize
        {
            get { return _receiptFontSize; }
            set
            {
                _receiptFontSize = value;
                RaisePropertyChanged("ReceiptFontSize");
            }
        }

        public float ReceiptHeight
        {
            get { return _receiptHeight; }
            set
            {
                _receiptHeight = value;
                RaisePropertyChanged("ReceiptHeight");
            }
        }

        public float ReceiptWidth
        {
            // A stored width of 0 reads as 50, so settings without a receipt width still give a
            // visible receipt. For example, ReceiptWidthMinus on a width of 1 stores 0, which then
            // reads back as 50.
            get { return _receiptWidth == 0 ? 50 : _receiptWidth; }
            set
            {
                _receiptWidth = value;
                RaisePropertyChanged("ReceiptWidth");
            }
        }

        public float CategoryFontSize
        {
            get { return _categoryFontSize; }
            set
            {
                _categoryFontSize = value;
                RaisePropertyChanged("CategoryFontSize");
            }
        }

        public float CategoryWidth
        {
            get { return _categoryWidth; }
            set
            {
                _categoryWidth = value;
                RaisePropertyChanged("CategoryWidth");
            }
        }

        public float CategoryHeight
        {
            get { return _categoryHeight; }
            set
            {
                _categoryHeight = value;
                RaisePropertyChanged("CategoryHeight");
            }
        }

        public Visibility QuickSettingsVisiblity
        {
            // Toggled by ShowUiSettings and collapsed again by SaveUi and CancelUi.
            get { return _quickSettingsVisibility; }
            set
            {
                _quickSettingsVisibility = value;
                RaisePropertyChanged("QuickSettingsVisiblity");
            }
        }

        public object Background
        {
            get { return _background; }
            set
            {   
                _background = value;
                RaisePropertyChanged("Background");
            }
        }


        private string _backgroundString;

        public string BackgroundString
        {
            get { return _backgroundString; }
            set
            {
                _backgroundString = value;
                RaisePropertyChanged("BackgroundString");
            }
        }

        private float _productFontSize;

        public float ProductFontSize
        {
            get { return _productFontSize; }
            set
            {
                _productFontSize = value;
                RaisePropertyChanged("ProductFontSize");
            }
        }


        private float _productWidth;

        public float ProductWidth
        {
            get { return _productWidth; }
            set
            {
                _productWidth = value;
                RaisePropertyChanged("ProductWidth");
            }
        }


        private float _productHeight;

        public float ProductHeight
        {
            get { return _productHeight; }
            set
            {
                _productHeight = value;
                RaisePropertyChanged("ProductHeight");
            }
        }


        private int _countProducts;

        public int CountProducts
        {
            get { return _countProducts; }
            set
            {
                _countProducts = value;
                RaisePropertyChanged("CountProducts");
            }
        }

        public string CompanyName
        {
            // Read through from the current configuration; no change notification is raised for
            // it.
            get { return _httpDataService.CurrentConfig.CompanyName; }
        }


        private bool _showPlu;

        public bool ShowPlu
        {
            get { return _showPlu; }
            set
            {
                _showPlu = value;
                RaisePropertyChanged("ShowPlu");
            }
        }


        private double _sum;

        /// <summary>
        /// CalcSum sets this to 0 and then adds to it item by item, so every step of that loop
        /// raises a change notification for Sum.
        /// </summary>
        public double Sum
        {
            get { return _sum; }
            set { _sum = value; RaisePropertyChanged("Sum"); }
        }

        private double _delayedSum;

        /// <summary>
        ///     Die Summe, nachdem eine Änderung der Bestellung fertig ist (die Aufrufer setzen sie nach CalcSum).
        /// </summary>
        public double DelayedSum
        {
            get { return _delayedSum; }
            set { _delayedSum = value; RaisePropertyChanged("DelayedSum"); }
        }

        private string _reversalComment;

        public string ReversalComment
        {
            get { return _reversalComment; }
            // Raises a notification only when the text actually changes.
            set
            {
                if (_reversalComment == value) return;
                _reversalComment = value;
                RaisePropertyChanged("ReversalComment");
            }
        }

        private bool _showBilling;
        public bool ShowBilling
        {
            get { return _showBilling; }
            // Every assignment refreshes the cart view, even when the value is unchanged.
            // ShoppingCartView must already exist, so nothing may assign this property before the
            // constructor has created the view.
            set
            {
                _showBilling = value;
                RaisePropertyChanged("ShowBilling");
                ShoppingCartView.Refresh();
            }
        }

        private bool _showMisc;
        public bool ShowMisc
        {
            get { return _showMisc; }
            set
            {
                _showMisc = value;
                RaisePropertyChanged("ShowMisc");
            }
        }

        private RelayCommand _displayMisc;

        public RelayCommand DisplayMisc
        {
            get
            {
                // Created on first read and then reused. Each execution flips ShowMisc.
                return _displayMisc ?? (_displayMisc = new RelayCommand(() =>
                {
                    ShowMisc = !ShowMisc;
                }));
            }
        }

        /// <summary>
        ///     The <see cref="ShowAdditions" /> property's name.
        /// </summary>
        private bool _showAdditions;

        /// <summary>
        /// The setter runs its side effects on every assignment, even when the value is unchanged.
        /// It sends the current ActiveArea over the messenger and refreshes the additions list.
        /// When the active item is a blank one (Id 0), it also selects the last item of the cart.
        /// Last throws on an empty cart; the empty catch swallows that, and the flag is still
        /// stored.
        /// </summary>
        public bool ShowAdditions
        {
            get { return _showAdditions; }
            set
            {
                MessengerInstance.Send(ActiveArea);
                // ReSharper disable once PossibleNullReferenceException
                Additions.AdditionsView.Refresh();

                if (ActiveOrderItem.Id == 0)
                {
                    try
                    {
                        ActiveOrderItem = ShoppingCartView.Cast<CompositeOrderItem>().Last();
                    }
                    catch (Exception) { }
                }
                _showAdditions = value;

                RaisePropertyChanged("ShowAdditions");
            }
        }

        /// <summary>
        /// Filled by the supplement dialog while ExecuteSelectProduct waits on a SupplementMessage.
        /// ExecuteSelectProduct and CaptureKeyPress clear it afterwards, so a name does not carry
        /// over to the next product.
        /// </summary>
        public string ActiveSupplementName { get; set; }

        /// <summary>
        ///     The <see cref="ContextMenuOpen" /> property's name.
        /// </summary>
        private bool _contextMenuOpen;

        public bool ContextMenuOpen
        {
            get { return _contextMenuOpen; }
            set
            {
                _contextMenuOpen = value;
                RaisePropertyChanged("ContextMenuOpen");
            }
        }

        /// <summary>
        ///     The <see cref="AreasView" /> property's name.
        /// </summary>
        public ICollectionView AreasView { get; private set; }

        /// <summary>
        ///     The <see cref="ActiveArea" /> property's name.
        /// </summary>
        private Area _activeArea;

        /// <summary>
        /// Changing the area re-runs CategoriesFilter, which matches each category's Mode against
        /// the new AreaMode. The first remaining category then becomes active, which in turn
        /// refilters the products. If no category is left, ActiveCategory keeps its previous value.
        /// CategoriesView must exist before this setter runs, which is why the constructor writes
        /// _activeArea directly.
        /// </summary>
        public Area ActiveArea
        {
            get { return _activeArea; }
            set
            {
                _activeArea = value;
                RaisePropertyChanged("ActiveArea");

                CategoriesView.Refresh();
                List<Category> availableCategories = CategoriesView.Cast<Category>().ToList();
                if (availableCategories.Count != 0)
                {
                    ActiveCategory = availableCategories[0];
                }
            }
        }


        /// <summary>
        ///     The <see cref="AddProductCount" /> property's name.
        /// </summary>
        private int _addProductCount;

        public int AddProductCount
        {
            get { return _addProductCount; }
            set
            {
                _addProductCount = value;
                RaisePropertyChanged("AddProductCount");
            }
        }


        /// <summary>
        ///     The <see cref="ProductScrollVerticalOffset" /> property's name.
        /// </summary>
        private double _productScrollVerticalOffset;

        /// <summary>
        /// Bound to the product list's scroll position. The scroll-up and scroll-down commands
        /// change it in steps of 100 and notify the view. ExecuteProductScrollChanged writes the
        /// field without a notification.
        /// </summary>
        public double ProductScrollVerticalOffset
        {
            get { return _productScrollVerticalOffset; }
            set
            {
                _productScrollVerticalOffset = value;
                RaisePropertyChanged("ProductScrollVerticalOffset");
            }
        }

        /// <summary>
        ///     The <see cref="CategorieScrollVerticalOffset" /> property's name.
        /// </summary>
        private double _categorieScrollVerticalOffset;

        public double CategorieScrollVerticalOffset
        {
            get { return _categorieScrollVerticalOffset; }
            set
            {
                _categorieScrollVerticalOffset = value;
                RaisePropertyChanged("CategorieScrollVerticalOffset");
            }
        }

        /// <summary>
        ///     The <see cref="CategoriesView" /> property's name.
        /// </summary>
        public ICollectionView CategoriesView { get; private set; }

        /// <summary>
        /// Shows only categories whose Mode equals the active area's AreaMode. It needs a non-null
        /// ActiveArea, which the constructor provides by creating an empty Area.
        /// </summary>
        private bool CategoriesFilter(object item)
        {
            Category category = (Category)item;
            return category.Mode == ActiveArea.AreaMode;
        }
        /// <summary>
        ///     The <see cref="Transfer" /> property's name.
        /// </summary>
        private RelayCommand _transfer;

        public RelayCommand Transfer
        {
            get
            {
                // Opens the transfer page only when three conditions hold: the user may relocate
                // orders, the billing panel is closed, and at least one order has the active level
                // detail's Id as its TableId. That check uses TableId alone, so it matches the
                // last branch of ShoppingCartFilter whatever the Id is. Navigation errors are
                // swallowed, and the sales page stays as it was.
                return _transfer ?? (_transfer = new RelayCommand(() =>
                {
                    if (!_httpDataService.ActiveUser.CanRelocateOrder)
                    {
                        return;
                    }

                    if (
                        _httpDataService.Orders.Where(x => x.TableId == _httpDataService.ActiveLevelDetail.Id)
                            .ToList()
                            .Count ==
                        0 || ShowBilling)
                    {
                        return;
                    }
                    try
                    {
                        _navigationService.NavigateTo("TransferSelectLevel");
                    }
                    catch (Exception ex)
                    {
                    }
                }));
            }
        }

        /// <summary>
        ///     The <see cref="ProductsView" /> property's name.
        /// </summary>
        public ICollectionView ProductsView { get; set; }

        /// <summary>
        /// Shows only products of the active category. ActiveCategory never returns null, so an
        /// empty Category filters by whatever Id a new Category carries.
        /// </summary>
        public bool ProductsFilter(object item)
        {
            Product product = (Product)item;
            return product.CategoryId == ActiveCategory.Id;
        }


        /// <summary>
        ///     The <see cref="DisplayedItems" /> property's name.
        /// </summary>
        private ObservableCollection<object> _displayedItems;

        public ObservableCollection<object> DisplayedItems
        {
            // Lazily creates the collection; the setter ignores an assignment of the same
            // reference.
            get { return _displayedItems ?? (_displayedItems = new ObservableCollection<object>()); }

            set
            {
                if (_displayedItems == value) return;
                _displayedItems = value;
                RaisePropertyChanged("DisplayedItems");
            }
        }

        /// <summary>
        ///     The <see cref="ActiveOrderItem" /> property's name.
        /// </summary>
        private CompositeOrderItem _activeOrderItem;

        public CompositeOrderItem ActiveOrderItem
        {
            // Null assignments are ignored. A value with Id 0 is replaced by the last item of the
            // filtered cart when the cart has items, so selecting a blank item lands on the newest
            // line; only an empty cart lets the Id-0 value itself through. Every accepted
            // assignment ends in CalcSum, so callers that set this after adding an item also get
            // Sum and CountProducts updated.
            get { return _activeOrderItem ?? (_activeOrderItem = new CompositeOrderItem()); }

            set
            {
                if (value == null) return;

                if (value.Id == 0)
                {
                    if (ShoppingCartView.Cast<CompositeOrderItem>().ToList().Count != 0)
                    {
                        _activeOrderItem = ShoppingCartView.Cast<CompositeOrderItem>().ToList().Last();
                    }
                    else
                    {
                        _activeOrderItem = value;
                    }
                }
                else
                {
                    _activeOrderItem = value;
                }
                RaisePropertyChanged("ActiveOrderItem");
                CalcSum();
            }
        }

        /// <summary>
        ///     The <see cref="SelectedCategory" /> property's name.
        /// </summary>
        private Category _selectedCategory;

        public Category SelectedCategory
        {
            get { return _selectedCategory ?? (_selectedCategory = new Category()); }

            set
            {
                if (_selectedCategory == value) return;
                _selectedCategory = value;
                RaisePropertyChanged("SelectedCategory");
            }
        }

        /// <summary>
        ///     The <see cref="SelectedOrderItemIndex" /> property's name.
        /// </summary>
        private int _selectedOrderItemIndex;

        public int SelectedOrderItemIndex
        {
            get { return _selectedOrderItemIndex; }
            set
            {
                _selectedOrderItemIndex = value;
                RaisePropertyChanged("SelectedOrderItemIndex");
            }
        }

        /// <summary>
        ///     The <see cref="DeleteOrderItem" /> property's name.
        /// </summary>
        private IAsyncCommand _deleteOrderItem;

        public IAsyncCommand DeleteOrderItem
        {
            get
            {
                // Wraps ExecuteDeleteOrderItem in an AsyncCommand created on first read.
                return _deleteOrderItem ??
                       (_deleteOrderItem = new AsyncCommand(ExecuteDeleteOrderItem));
            }
        }

        /// <summary>
        /// Cancels the active order item in one of two ways. An item not yet balanced (IsSaldo
        /// false) is cancelled instantly with a fixed reversal comment, and only for users with
        /// CanInstantlyCancel. A balanced item needs CanCancelOrders and a comment from a dialog.
        /// Either way a ReturnedOrderItem is sent through InsertCancellation. Only when that call
        /// returns true is the item removed from Orders and the cart refreshed. Nothing happens
        /// while the billing panel is shown.
        /// </summary>
        private async Task ExecuteDeleteOrderItem()
        {
            if (ActiveOrderItem == null) return;
            if (ActiveOrderItem.ProductName == string.Empty) return;
            if (ShowBilling) return;

            // Keeps a reference to the item that was active when the command started; the balanced
            // branch writes the dialog comment onto it.
            var activeOrderItem = ActiveOrderItem;
            if (!ActiveOrderItem.IsSaldo)
            {
                if (_httpDataService.ActiveUser.CanInstantlyCancel)
                {
                    // Each addition's string form is appended with no separator, unlike
                    // PreparePayment, which adds ';' after each one.
                    string adds = string.Empty;

                    foreach (ProductAddition addition in ActiveOrderItem.ProductAdditionsList)
                    {
                        adds += addition;
                    }
                    ReturnedOrderItem insertReturned = new ReturnedOrderItem
                    {
                        Comment = ActiveOrderItem.Comment,
                        Course = ActiveOrderItem.CourseNumber,
                        Date = DateUtility.ToMillisecondEpoch(DateTime.Now),
                        Id = ActiveOrderItem.Id,
                        IsDiscounted = ActiveOrderItem.ProductDiscount > 0,
                        IsHappyHour = ActiveOrderItem.IsHappyHour,
                        ItemIdName = ActiveOrderItem.OrderIdName,
                        ProductPlu = ActiveOrderItem.Plu,
                        ProductAdditions = adds,
                        ProductId = ActiveOrderItem.ProductId,
                        ProductCount = ActiveOrderItem.ProductCount,
                        ProductDiscount = ActiveOrderItem.ProductDiscount,
                        ProductName = ActiveOrderItem.ProductName,
                        ProductPrice = ActiveOrderItem.ProductPrice,
                        ProductSupplementName = ActiveOrderItem.ProductSupplementName,
                        ProductTax = ActiveOrderItem.ProductTax,
                        ReversalComment = "SofortStorno",
                        ReversalDate = DateUtility.ToMillisecondEpoch(DateTime.Now),
                        ReversalUserId = _httpDataService.ActiveUser.Id,
                        ReversalUserName = _httpDataService.ActiveUser.Name,
                        Seat = ActiveOrderItem.PlaceNumber,
                        LevelDetailId = _httpDataService.ActiveLevelDetail.Id,
                        LevelDetailName = _httpDataService.ActiveLevelDetail.Name,
                        UserId = _httpDataService.ActiveUser.Id,
                        UserName = _httpDataService.ActiveUser.Name,
                        IsInstantReversal = true
                    };

                    // The local Orders list changes only after the server accepts the
                    // cancellation. On false the item stays, and CalcSum just recomputes the
                    // unchanged total.
                    if (await _httpDataService.InsertCancellation(insertReturned))
                    {
                        _httpDataService.Orders.Remove(ActiveOrderItem);
                        // ReSharper disable once PossibleNullReferenceException
                        ShoppingCartView.Refresh();
                    }

                    CalcSum();
                }
            }
            else
            {
                if (_httpDataService.ActiveUser.CanCancelOrders)
                {
                    // The receiving dialog fills in State and ReversalComment during Send, which
                    // runs synchronously, so both can be read on the following lines.
                    ReversalMessage reversalMessage = new ReversalMessage(ReversalMessage.ReversalType.Order,
                        "CommentDialog");

                    MessengerInstance.Send(reversalMessage);

                    
                    // Both a Yes answer and a non-empty comment are needed; otherwise nothing is
                    // sent and the item stays.
                    if (reversalMessage.State == DialogMessage.DialogState.Yes && reversalMessage.ReversalComment != string.Empty)
                    {
                        string adds = string.Empty;
                        foreach (ProductAddition addition in ActiveOrderItem.ProductAdditionsList)
                        {
                            adds += addition;
                        }
                        // If the selection did not change during the dialog, ActiveOrderItem is
                        // this same object. Writing the comment here therefore makes the record's
                        // Comment below carry the reversal comment as well.
                        activeOrderItem.Comment = reversalMessage.ReversalComment;
                        ReturnedOrderItem insertReturned = new ReturnedOrderItem
                        {
                            Comment = ActiveOrderItem.Comment,
                            Course = ActiveOrderItem.CourseNumber,
                            Date = DateUtility.ToMillisecondEpoch(DateTime.Now),
                            Id = ActiveOrderItem.Id,
                            IsDiscounted = ActiveOrderItem.ProductDiscount > 0,
                            IsHappyHour = ActiveOrderItem.IsHappyHour,
                            ItemIdName = ActiveOrderItem.OrderIdName,
                            ProductPlu = ActiveOrderItem.Plu,
                            ProductAdditions = adds,
                            ProductId = ActiveOrderItem.ProductId,
                            ProductCount = ActiveOrderItem.ProductCount,
                            ProductDiscount = ActiveOrderItem.ProductDiscount,
                            ProductName = ActiveOrderItem.ProductName,
                            ProductPrice = ActiveOrderItem.ProductPrice,
                            ProductSupplementName = ActiveOrderItem.ProductSupplementName,
                            ProductTax = ActiveOrderItem.ProductTax,
                            ReversalComment = reversalMessage.ReversalComment,
                            ReversalDate = DateUtility.ToMillisecondEpoch(DateTime.Now),
                            ReversalUserId = _httpDataService.ActiveUser.Id,
                            ReversalUserName = _httpDataService.ActiveUser.Name,
                            Seat = ActiveOrderItem.PlaceNumber,
                            LevelDetailId = _httpDataService.ActiveLevelDetail.Id,
                            LevelDetailName = _httpDataService.ActiveLevelDetail.Name,
                            UserId = _httpDataService.ActiveUser.Id,
                            UserName = _httpDataService.ActiveUser.Name,
                            IsInstantReversal = false
                        };

                        if (await _httpDataService.InsertCancellation(insertReturned))
                        {
                            _httpDataService.Orders.Remove(ActiveOrderItem);
                            // ReSharper disable once PossibleNullReferenceException
                            ShoppingCartView.Refresh();
                        }
                    }
                    // Cleared whether or not the cancellation went through, so the next reversal
                    // starts with an empty comment.
                    ReversalComment = string.Empty;
                    CalcSum();
                }
            }
        }

        /// <summary>
        ///     The <see cref="AddAddition" /> property's name.
        /// </summary>
        private RelayCommand _addAddition;

        public RelayCommand AddAddition
        {
            get
            {
                // Toggles the additions panel only when the cart has items and the active item is
                // not yet balanced; a balanced item cannot get additions. The toggle goes through
                // the ShowAdditions setter, which also sends ActiveArea and may move the selection
                // to the last cart item.
                return _addAddition ?? (_addAddition = new RelayCommand(() =>
                {
                    if (ActiveOrderItem != null && ShoppingCartView.Cast<CompositeOrderItem>().ToList().Count != 0)
                    {
                        if (!ActiveOrderItem.IsSaldo)
                        {
                            Additions.AdditionsView.Refresh();
                            ShowAdditions = !ShowAdditions;
                        }
                    }
                }));
            }
        }


        /// <summary>
        ///     The <see cref="TogglePlu" /> property's name.
        /// </summary>
        private RelayCommand _togglePlu;

        public RelayCommand TogglePlu
        {
            get
            {
                // Flips Plu.PluIsOpen on every execution.
                return _togglePlu ?? (_togglePlu = new RelayCommand(() =>
                {
                    Plu.PluIsOpen = !Plu.PluIsOpen;
                }));
            }
        }


        /// <summary>
        ///     The <see cref="Split" /> property's name.
        /// </summary>
        private RelayCommand _split;

        public RelayCommand Split
        {
            get
            {
                // Requires CanUseSplitPayment, a non-empty cart and a closed billing panel. The
                // split view model receives a list built from the filtered cart before navigation,
                // so later changes to the cart view do not alter that list.
                return _split ?? (_split = new RelayCommand(() =>
                {
                    if (!_httpDataService.ActiveUser.CanUseSplitPayment)
                    {
                        return;
                    }
                    if (ShoppingCartView.Cast<CompositeOrderItem>().ToList().Count == 0 || ShowBilling) return;
                    SplitVm.SetRemainingItems(ShoppingCartView.Cast<CompositeOrderItem>().ToList());
                    _navigationService.NavigateTo("Split");
                }));
            }
        }

        /// <summary>
        ///     The <see cref="CreatePayment" /> property's name.
        /// </summary>
        private RelayCommand _createPayment;

        public RelayCommand CreatePayment
        {
            get
            {
                // Builds the sold products and hands them, together with a list of the filtered
                // cart, to the BillingViewModel. It then toggles the billing panel and closes the
                // additions panel. Because ShowBilling is toggled rather than set, running the
                // command while billing is open resets the billing data and closes the panel.
                return _createPayment ?? (_createPayment = new RelayCommand(() =>
                {
                    List<SoldProduct> soldProducts = PreparePayment();
                    if (soldProducts == null) return;

                    ServiceLocator.Current.GetInstance<BillingViewModel>().SetSoldProducts(soldProducts, ShoppingCartView.Cast<CompositeOrderItem>().ToList());
                    ShowBilling = !ShowBilling;
                    ShowAdditions = false;
                }));
            }
        }

        /// <summary>
        /// Turns every item of the filtered cart into a SoldProduct for billing. It returns null
        /// for an empty cart, and also for any exception after showing the exception text in a
        /// MessageBox, so callers only need to check for null. Date and PaymentOrderNumber both
        /// come from the current time in epoch milliseconds, read again for each item.
        /// </summary>
        private List<SoldProduct> PreparePayment()
        {
            try
            {
                if (ShoppingCartView.Cast<CompositeOrderItem>().ToList().Count == 0) return null;
                List<SoldProduct> soldProducts = new List<SoldProduct>();

                RefreshOrderItems();
                foreach (CompositeOrderItem compositeOrderItem in ShoppingCartView.Cast<CompositeOrderItem>().ToList())
                {
                    string adds = string.Empty;

                    foreach (ProductAddition addition in compositeOrderItem.ProductAdditionsList)
                    {
                        // Every addition is followed by ';'. Two additions whose string forms are
                        // A and B give A;B;, and no additions give an empty string.
                        adds += addition + ";";
                    }
                    // A category Id with no matching entry in Categories gets the name Diverse.
                    soldProducts.Add(
                        new SoldProduct
                        {
                            Additions = adds,
                            CategoryId = compositeOrderItem.CategoryId,
                            CategoryName = _httpDataService.Categories.FirstOrDefault(x => x.Id == compositeOrderItem.CategoryId) == null ? "Diverse" : _httpDataService.Categories.FirstOrDefault(x => x.Id == compositeOrderItem.CategoryId)?.Name,
                            Count = compositeOrderItem.ProductCount,
                            Date = DateUtility.ToMillisecondEpoch(DateTime.Now),
                            Discount = compositeOrderItem.ProductDiscount,
                            Mode = compositeOrderItem.CategoryMode,
                            Name = compositeOrderItem.ProductName,
                            PaymentOrderNumber = DateUtility.ToMillisecondEpoch(DateTime.Now).ToString(),
                            Plu = compositeOrderItem.Plu,
                            Price = compositeOrderItem.ProductPrice,
                            AdditionsPrice = compositeOrderItem.ProductAdditionsPrice,
                            ProductId = compositeOrderItem.ProductId,
                            SupplementName = compositeOrderItem.ProductSupplementName,
                            Tax = compositeOrderItem.ProductTax,
                            StaticTax = compositeOrderItem.StaticTax,
                            UserId = _httpDataService.ActiveUser.Id,
                            UserName = _httpDataService.ActiveUser.Name,
                            IsProcessed = compositeOrderItem.IsProcessed,
                            OrderIdName = compositeOrderItem.OrderIdName
                        });
                }
                return soldProducts;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString());
                return null;
            }
        }

        private void RefreshOrderItems()
        {
        }

        /// <summary>
        ///     The <see cref="InstantPayment" /> property's name.
        /// </summary>
        private IAsyncCommand _instantPayment;

        public IAsyncCommand InstantPayment
        {
            get
            {
                return _instantPayment ?? (_instantPayment = new AsyncCommand(ExecuteInstantPayment));
            }
        }

        /// <summary>
        /// Does the same preparation as CreatePayment, then awaits ExecuteAcceptExternal on the
        /// same BillingViewModel instance that received the products. It is public because
        /// PaymentCommand02 can use it as its action.
        /// </summary>
        public async Task ExecuteInstantPayment()
        {
            List<SoldProduct> soldProducts = PreparePayment();
            if (soldProducts == null) return;
            var instance = ServiceLocator.Current.GetInstance<BillingViewModel>();
            instance.SetSoldProducts(soldProducts, ShoppingCartView.Cast<CompositeOrderItem>().ToList());
            ShowBilling = !ShowBilling;
            // Runs the ShowAdditions setter's side effects before the payment is accepted.
            ShowAdditions = false;
            await instance.ExecuteAcceptExternal();
        }

        /// <summary>
        ///     The <see cref="SeperateProducts" /> property's name.
        /// </summary>
        private RelayCommand _seperateProducts;

        public RelayCommand SeperateProducts
        {
            get
            {
                // Splits every line whose ProductCount is not 1, including counts of 0 or below,
                // through FlattenOrdersQuantity on the server. It then reloads all orders, builds
                // a fresh cart view and recomputes the sum. A failure while flattening is ignored
                // and the reload still runs, so the cart then shows what the server returns. A
                // failure during the reload is ignored too.
                return _seperateProducts ?? (_seperateProducts = new RelayCommand(async () =>
                {
                    try
                    {
                        List<CompositeOrderItem> compositeOrderItemList = new List<CompositeOrderItem>();
                        try
                        {
                            foreach (CompositeOrderItem compositeOrderItem in ShoppingCartView.Cast<CompositeOrderItem>().ToList())
                            {
                                if (compositeOrderItem.ProductCount != 1)
                                {
                                    compositeOrderItemList.Add(compositeOrderItem);
                                }
                            }

                            await _httpDataService.FlattenOrdersQuantity(compositeOrderItemList);
                        }
                        catch (Exception)
                        {
                                
                        }

                        // AsyncHelpers.RunSync blocks until GetCompositeOrderItems finishes.
                        // Replacing Orders leaves the old view attached to the old collection,
                        // which is why a new default view is created and the filter is reattached.
                        _httpDataService.Orders =
                            new ObservableCollection<CompositeOrderItem>(
                                AsyncHelpers.RunSync(_httpDataService.GetCompositeOrderItems));
                        ShoppingCartView = CollectionViewSource.GetDefaultView(_httpDataService.Orders);
                        ShoppingCartView.Filter = ShoppingCartFilter;
                        ShoppingCartView.Refresh();
                        CalcSum();
                    }
                    catch (Exception)
                    {
                    }
                }));
            }
        }

        /// <summary>
        ///     The <see cref="PaymentCommand02" /> property's name.
        /// </summary>
        private IAsyncCommand _paymentCommand02;

        public IAsyncCommand PaymentCommand02
        {
            get
            {
                // The command is chosen once, on first read. An edition whose lower-cased name
                // contains handel gets ExecuteInstantPayment, and any other gets ExecuteSendSaldo.
                // Later changes to SoftwareEdition do not switch the command.
                return _paymentCommand02 ??
                       (_paymentCommand02 =
                           (SoftwareEdition.ToLower().Contains("handel")
                               ? new AsyncCommand(ExecuteInstantPayment)
                               : new AsyncCommand(ExecuteSendSaldo)));
            }
        }

        /// <summary>
        /// Sends the balance receipt for the current cart. Only when the server call reports
        /// success does it recompute the sum, close the additions panel and mark every order of the
        /// active level detail (matched by TableId) as IsSaldo. The follow-up step is chosen by
        /// configuration in order of precedence: logout first, then back to levels, then a message
        /// carrying the active level's LevelDetails. At most one of them runs.
        /// </summary>
        public async Task ExecuteSendSaldo()
        {
            if (ShoppingCartView.Cast<CompositeOrderItem>().ToList().Count == 0) return;
            if (await _httpDataService.ExecuteBalanceReceipt())
            {
                CalcSum();
                ShowAdditions = false;

                // Goes over all orders by TableId, not over the filtered view, so items matched
                // there by TableName are not marked.
                foreach (
                    CompositeOrderItem compositeOrderItem in
                    _httpDataService.Orders.Where(x => x.TableId == _httpDataService.ActiveLevelDetail.Id))
                {
                    compositeOrderItem.IsSaldo = true;
                }

                if (Configuration.AfterOrderLogout)
                {
                    ServiceLocator.Current.GetInstance<MainViewModel>().ExecuteLogout();
                }
                else if (Configuration.AfterOrderGotoLevels)
                {
                    ServiceLocator.Current.GetInstance<MainViewModel>().ExecuteBackToLevel();
                }
                else if (Configuration.AfterOrderGotoLevelDetails)
                {
                    MessengerInstance.Send(new List<LevelDetail>(_httpDataService.ActiveLevel.LevelDetails));
                }
            }
        }

        /// <summary>
        /// Marks every item of the filtered cart as balanced and then sends the balance receipt.
        /// Unlike ExecuteSendSaldo, it sets the flags before the call and keeps them whatever the
        /// call returns. CalcSum runs afterwards, and any exception ends the method without a
        /// message.
        /// </summary>
        public async Task SendRunningReceipts()
        {
            if (ShoppingCartView.Cast<CompositeOrderItem>().ToList().Count == 0) return;
            try
            {
                List<CompositeOrderItem> itemsToSend = new List<CompositeOrderItem>();
                foreach (CompositeOrderItem compositeOrderItem in ShoppingCartView.Cast<CompositeOrderItem>().ToList())
                {
                    itemsToSend.Add(compositeOrderItem);
                }

                if (itemsToSend.Count == 0) return;
                foreach (CompositeOrderItem compositeOrderItem in itemsToSend)
                {
                    if (!compositeOrderItem.IsSaldo)
                    {
                        compositeOrderItem.IsSaldo = true;
                    }
                }

                await _httpDataService.ExecuteBalanceReceipt();
                CalcSum();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        ///     The <see cref="AreaSelectionChanged" /> property's name.
        /// </summary>
        private IAsyncCommand<object> _areaSelectionChanged;

        public IAsyncCommand<object> AreaSelectionChanged
        {
            get
            {
                // Wraps ExecuteAreaSelectionChanged in an AsyncCommand created on first read.
                return _areaSelectionChanged ?? (_areaSelectionChanged = new AsyncCommand<object>(
                           ExecuteAreaSelectionChanged));
            }
        }

        /// <summary>
        /// Casts the selection parameter to Area and assigns it, so the ActiveArea setter refilters
        /// the categories and picks the first one. The method contains no await and completes
        /// synchronously.
        /// </summary>
        private async Task ExecuteAreaSelectionChanged(object parameter)
        {
            ActiveArea = (Area)parameter;
        }

        /// <summary>
        ///     The <see cref="ShowRapidDiscount" /> property's name.
        /// </summary>
        private RelayCommand _showRapidDiscount;

        public RelayCommand ShowRapidDiscount
        {
            get
            {
                // Sends a new DiscountDialogMessage on each run. The result is not read here;
                // whatever receives the message handles the discount.
                return _showRapidDiscount ?? (_showRapidDiscount = new RelayCommand(() =>
                {
                    var discountDialogMessage = new DiscountDialogMessage();
                    MessengerInstance.Send(discountDialogMessage);
                }));
            }
        }

        /// <summary>
        ///     The <see cref="ShoppingCartMouseDown" /> property's name.
        /// </summary>
        private RelayCommand<object> _shoppingCartMouseDown;

        public RelayCommand<object> ShoppingCartMouseDown
        {
            get
            {
                return _shoppingCartMouseDown
                       ??
                       (_shoppingCartMouseDown =
                           new RelayCommand<object>(ExecuteShoppingCartMouseDown, CanExecuteShoppingCartMouseDown));
            }
        }

        /// <summary>
        /// Starts timing the press. Start on a running stopwatch keeps counting, so only the Reset
        /// in the mouse-up or header-click handler brings it back to zero.
        /// </summary>
        private void ExecuteShoppingCartMouseDown(object parameter)
        {
            _mouseDownTimer.Start();
        }

        private bool CanExecuteShoppingCartMouseDown(object parameter)
        {
            return true;
        }

        /// <summary>
        ///     The <see cref="ShoppingCartMouseUp" /> property's name.
        /// </summary>
        private RelayCommand<object> _shoppingCartMouseup;

        public RelayCommand<object> ShoppingCartMouseUp
        {
            get
            {
                return _shoppingCartMouseup
                       ??
                       (_shoppingCartMouseup =
                           new RelayCommand<object>(ExecuteShoppingCartMouseUp, CanExecuteShoppingCartMouseUp));
            }
        }

        /// <summary>
        /// Selects the order item whose Expander was clicked. The parameter must be a
        /// MouseEventArgs whose Source is an Expander; anything else fails the casts and is
        /// ignored. A press longer than 1000 ms also marks the event handled and reassigns
        /// IsExpanded to its own value. Short and long presses both select the item through the
        /// second check, and only when the Expander's DataContext has exactly the runtime type of
        /// the current ActiveOrderItem. The stopwatch is reset in every case.
        /// </summary>
        private void ExecuteShoppingCartMouseUp(object parameter)
        {
            _mouseDownTimer.Stop();
            try
            {
                MouseEventArgs mouseArgs = (MouseEventArgs)parameter;

                Expander container = (Expander)mouseArgs.Source;
                try
                {
                    if (_mouseDownTimer.ElapsedMilliseconds > 1000)
                    {
                        if (ActiveOrderItem.GetType() == container.DataContext.GetType())
                        {
                            container.IsExpanded = container.IsExpanded;
                            mouseArgs.Handled = true;
                            ActiveOrderItem = (CompositeOrderItem)container.DataContext;
                        }
                    }
                    if (ActiveOrderItem.GetType() == container.DataContext.GetType())
                    {
                        ActiveOrderItem = (CompositeOrderItem)container.DataContext;
                    }
                }
                catch (Exception)
                {
                }
            }
            catch (Exception)
            {
            }
            _mouseDownTimer.Reset();
        }

        private RelayCommand<object> _expanderHeaderClick;

        public RelayCommand<object> ExpanderHeaderClick
        {
            get
            {
                return _expanderHeaderClick ?? (_expanderHeaderClick = new RelayCommand<object>(ExecuteExpanderHeaderClick));
            }
        }

        /// <summary>
        /// Header clicks arrive with a TextBlock as Source. The event is marked handled as soon as
        /// the casts succeed, so later handlers that skip handled events ignore it. The item is
        /// selected under the same exact-type check as in ExecuteShoppingCartMouseUp. The press
        /// timer is stopped and reset so that a later mouse-up does not measure this press.
        /// </summary>
        private void ExecuteExpanderHeaderClick(object parameter)
        {
            _mouseDownTimer.Stop();
            try
            {
                MouseEventArgs mouseArgs = (MouseEventArgs)parameter;
                TextBlock container = (TextBlock)mouseArgs.Source;
                mouseArgs.Handled = true;
                if (ActiveOrderItem.GetType() == container.DataContext.GetType())
                {
                    ActiveOrderItem = (CompositeOrderItem)container.DataContext;
                }
            }
            catch (Exception)
            {
            }
            _mouseDownTimer.Reset();
        }

        private bool CanExecuteShoppingCartMouseUp(object parameter)
        {
            return true;
        }

        /// <summary>
        ///     The <see cref="SelectProduct" /> property's name.
        /// </summary>
        private RelayCommand<object> _selectProduct;

        public RelayCommand<object> SelectProduct
        {
            get
            {
                // Adds the clicked product to the order. A holding-set product that has chained
                // products adds itself first, followed by each chained product. For example,
                // master Id 7 with chains 7→12 and 7→15 adds 7, 12 and 15 in that order. Each
                // chained Id must exist in Products; otherwise First throws and the outer catch
                // ends the command. Every product passes through ExecuteSelectProduct, so its
                // dialogs can open once for each. An AddOrderAsync that returns null stops the
                // command: earlier items stay added, but the refresh, the customer display and
                // CalcSum are skipped.
                return _selectProduct
                       ?? (_selectProduct = new RelayCommand<object>(async delegate (object param)
                       {
                           try
                           {
                               if (((Product)param).IsHoldingSet)
                               {
                                   if (ProductChains.Count(product => product.MasterId == ((Product)param).Id) != 0)
                                   {
                                       List<Product> products = new List<Product>() { (Product)param };
                                       products.AddRange(ProductChains.Where(product => product.MasterId == ((Product)param).Id).Select(
                                               chainLink =>
                                                   _httpDataService.Products.First(
                                                       product => product.Id == chainLink.ChainId)));

                                       foreach (Product product in products)
                                       {
                                           CompositeOrderItem compositeOrderItem =
                                               await _httpDataService.AddOrderAsync(ExecuteSelectProduct(product));
                                           if (compositeOrderItem == null) return;
                                           _httpDataService.Orders.Add(compositeOrderItem);
                                       }

                                       // Selecting the last cart item also runs CalcSum through
                                       // the ActiveOrderItem setter, so Sum is already current
                                       // when the customer display text is built below.
                                       ActiveOrderItem = ShoppingCartView.Cast<CompositeOrderItem>().ToList().Last();
                                   }
                                   else
                                   {
                                       ProductOrderWrapper productOrderWrapper = ExecuteSelectProduct((Product)param);
                                       CompositeOrderItem compositeOrderItem =
                                           await _httpDataService.AddOrderAsync(productOrderWrapper);
                                       if (compositeOrderItem == null) return;
                                       _httpDataService.Orders.Add(compositeOrderItem);
                                       ActiveOrderItem = ShoppingCartView.Cast<CompositeOrderItem>().ToList().Last();
                                   }
                               }
                               else
                               {
                                   ProductOrderWrapper productOrderWrapper =
                                       ExecuteSelectProduct(param);
                                   CompositeOrderItem compositeOrderItem = await _httpDataService.AddOrderAsync(productOrderWrapper);
                                   if (compositeOrderItem == null) return;
                                   _httpDataService.Orders.Add(compositeOrderItem);
                                   ActiveOrderItem = ShoppingCartView.Cast<CompositeOrderItem>().ToList().Last();
                               }
                               ShoppingCartView.Refresh();
                               
                               // The customer display gets two lines. The first is the product
                               // name. The second holds the newest cart line's count, the
                               // product's Price and the cart total, both amounts formatted with
                               // two decimals in the current culture, for example 2x3.50
                               // Total:10.50.
                               var printToCustomerDisplay = new List<string>();
                               printToCustomerDisplay.Add(((Product)param).Name);
                               printToCustomerDisplay.Add(ShoppingCartView.Cast<CompositeOrderItem>().ToList()[ShoppingCartView.Cast<CompositeOrderItem>().ToList().Count - 1].ProductCount + "x" + ((Product)param).Price.ToString("F2") + " Total:" + Sum.ToString("F2"));
                               await _deviceService.PrintToCustomerDisplayAsync(printToCustomerDisplay);

                               CalcSum();
                           }
                           catch (Exception)
                           {
                           }
                       }));
            }
        }

        /// <summary>
        /// Recomputes the total first and then writes the same two lines as SelectProduct. The task
        /// from PrintToCustomerDisplayAsync is not awaited, so the method returns before the
        /// display write finishes. An empty cart makes the index -1 and throws.
        /// </summary>
        public void PrintToCustomerDisplay(Product param)
        {
            CalcSum();
            var printToCustomerDisplay = new List<string>();
            printToCustomerDisplay.Add(param.Name);
            printToCustomerDisplay.Add(ShoppingCartView.Cast<CompositeOrderItem>().ToList()[ShoppingCartView.Cast<CompositeOrderItem>().ToList().Count - 1].ProductCount + "x" + param.Price.ToString("F2") + " Total:" + Sum.ToString("F2"));
            _deviceService.PrintToCustomerDisplayAsync(printToCustomerDisplay);
        }

        /// <summary>
        /// Prepares the order request for one product and opens the variable-price and supplement
        /// dialogs when the product asks for them. It returns null when the variable-price dialog
        /// is not confirmed. The quantity comes from QuantityVm, where 0 counts as 1, and is reset
        /// to 0 afterwards. So a quantity of 3 entered before a click applies to that click only,
        /// and the next click adds 1.
        /// </summary>
        public ProductOrderWrapper ExecuteSelectProduct(object product)
        {
            Product activeProduct = ((Product)product).ShallowClone();
            string tmpSupplement = string.Empty;
            if (activeProduct.HasVariablePrice)
            {
                VariablePrice.ToAdd = activeProduct;
                // A non-zero price is pre-filled with any comma turned into a dot; for example, a
                // price printed as 3,5 under a comma culture becomes 3.5. A price of 0 leaves the
                // field empty.
                if (!(activeProduct.Price == 0))
                {
                    VariablePrice.Price = activeProduct.Price.ToString().Replace(",", ".");
                }
                else
                {
                    VariablePrice.Price = string.Empty;
                }

                // The dialog sets State while Send runs. Whatever the answer,
                // VariablePriceViewModel is unregistered and registered again in SimpleIoc, so the
                // next read of VariablePrice gets a fresh instance without this product's values.
                // Only a non-Yes answer cancels the selection.
                VariablePriceMessage variablePriceMessage = new VariablePriceMessage();
                MessengerInstance.Send(variablePriceMessage);
                if (variablePriceMessage.State == IxnoNo.Messages.VariablePriceMessage.DialogState.Yes)
                {
                    SimpleIoc.Default.Unregister<VariablePriceViewModel>();
                    SimpleIoc.Default.Register<VariablePriceViewModel>();
                }
                else
                {
                    SimpleIoc.Default.Unregister<VariablePriceViewModel>();
                    SimpleIoc.Default.Register<VariablePriceViewModel>();
                    return null;
                }
            }
            if (activeProduct.WithSupplement)
            {
                // ActiveSupplementName is cleared before the dialog so that only a name chosen now
                // is used. A non-Yes answer keeps the product but with an empty supplement.
                // SupplementViewModel is re-registered either way, as with the variable price.
                ActiveSupplementName = string.Empty;
                SupplementMessage supplementMessage = new SupplementMessage();
                MessengerInstance.Send(supplementMessage);
                if (supplementMessage.State == SupplementMessage.DialogState.Yes)
                {
                    tmpSupplement = ActiveSupplementName;
                    ActiveSupplementName = string.Empty;
                }
                SimpleIoc.Default.Unregister<SupplementViewModel>();
                SimpleIoc.Default.Register<SupplementViewModel>();
            }

            if (QuantityVm.Quantity == 0)
            {
                QuantityVm.Quantity = 1;
            }

            ProductOrderWrapper productOrder = new ProductOrderWrapper
            {
                Count = QuantityVm.Quantity,
                Payload = activeProduct,
                Supplement = tmpSupplement
            };
            QuantityVm.Quantity = 0;
            return productOrder;
        }

        /// <summary>
        ///     The <see cref="ScrollChanged" /> property's name.
        /// </summary>
        private RelayCommand<object> _scrollChanged;

        public RelayCommand<object> ScrollChanged
        {
            get
            {
                return _scrollChanged
                       ??
                       (_scrollChanged =
                           new RelayCommand<object>(ExecuteScrollChanged, CanExecuteScrollChanged));
            }
        }

        /// <summary>
        /// Stores the category scroll offset reported by the view directly in the backing field
        /// without raising a notification. The bound view is therefore not told to scroll to the
        /// position it has just reported, while the scroll commands still start from the current
        /// position. A parameter that is not a boxed double throws on the unboxing cast.
        /// </summary>
        private void ExecuteScrollChanged(object parameter)
        {
            double parameterDouble = (double)parameter;
            _categorieScrollVerticalOffset = parameterDouble;
        }

        private bool CanExecuteScrollChanged(object parameter)
        {
            return true;
        }

        private RelayCommand<object> _productScrollChanged;

        public RelayCommand<object> ProductScrollChanged
        {
            get
            {
                return _productScrollChanged
                       ??
                       (_productScrollChanged =
                           new RelayCommand<object>(ExecuteProductScrollChanged, CanExecuteProductScrollChanged));
            }
        }

        /// <summary>
        /// Same as ExecuteScrollChanged, for the product list's offset.
        /// </summary>
        private void ExecuteProductScrollChanged(object parameter)
        {
            double parameterDouble = (double)parameter;
            _productScrollVerticalOffset = parameterDouble;
        }

        private bool CanExecuteProductScrollChanged(object parameter)
        {
            return true;
        }
        /// <summary>
        ///     The <see cref="SelectCategory" /> property's name.
        /// </summary>
        private RelayCommand<int> _selectCategory;

        public RelayCommand<int> SelectCategory
        {
            get
            {
                return _selectCategory
                       ??
                       (_selectCategory =
                           new RelayCommand<int>(ExecuteSelectCategory, CanExecuteSelectCategory));
            }
        }

        /// <summary>
        /// Looks the category up by Id. An unknown Id stores null, which ActiveCategory turns into
        /// an empty Category on the next read, so the product list then filters by that empty
        /// category's Id.
        /// </summary>
        private void ExecuteSelectCategory(int parameter)
        {
            ActiveCategory = _httpDataService.Categories.FirstOrDefault(x => x.Id == parameter);
        }

        private static bool CanExecuteSelectCategory(int parameter)
        {
            return true;
        }


        private RelayCommand _productScrollUp;

        /// <summary>
        ///     The <see cref="ProductScrollUp" /> property's name.
        /// </summary>
        public RelayCommand ProductScrollUp
        {
            get
            {
                return _productScrollUp
                       ??
                       (_productScrollUp =
                           new RelayCommand(() =>
                           {
                               // Steps back by 100 only while the offset is above 0, so an offset
                               // of 50 goes to -50 and then stays there.
                               if (ProductScrollVerticalOffset > 0)
                               {
                                   ProductScrollVerticalOffset -= 100;
                               }
                           }));
            }
        }

        private RelayCommand _productScrollDown;

        /// <summary>
        ///     The <see cref="ProductScrollDown" /> property's name.
        /// </summary>
        public RelayCommand ProductScrollDown
        {
            get
            {
                return _productScrollDown
                       ??
                       (_productScrollDown =
                           new RelayCommand(() =>
                           {
                               // Has no upper-bound check, unlike CategoryScrollDown; each run
                               // adds 100.
                               ProductScrollVerticalOffset += 100;
                           }));
            }
        }

        private RelayCommand _categoryScrollUp;

        /// <summary>
        ///     The <see cref="CategoryScrollUp" /> property's name.
        /// </summary>
        public RelayCommand CategoryScrollUp
        {
            get
            {
                return _categoryScrollUp
                       ??
                       (_categoryScrollUp =
                           new RelayCommand(ExecuteCategoryScrollUp, CanExecuteCategoryScrollUp));
            }
        }

        private void ExecuteCategoryScrollUp()
        {
            // Same stepping as ProductScrollUp: an offset of 50 goes to -50 and stops there.
            if (CategorieScrollVerticalOffset > 0)
            {
                CategorieScrollVerticalOffset -= 100;
            }
        }

        private static bool CanExecuteCategoryScrollUp()
        {
            return true;
        }

        private RelayCommand _categoryScrollDown;

        /// <summary>
        ///     The <see cref="CategoryScrollDown" /> property's name.
        /// </summary>
        public RelayCommand CategoryScrollDown
        {
            get
            {
                return _categoryScrollDown
                       ??
                       (_categoryScrollDown =
                           new RelayCommand(ExecuteCategoryScrollDown, CanExecuteCategoryScrollDown));
            }
        }

        private void ExecuteCategoryScrollDown()
        {
            // Steps down by 100 while the offset is below CategoriesScrollableHeight. With a
            // height of 250, the offset goes 0, 100, 200, 300 and then stops.
            if (CategoriesScrollableHeight > CategorieScrollVerticalOffset)
            {
                CategorieScrollVerticalOffset += 100;
            }
        }

        private static bool CanExecuteCategoryScrollDown()
        {
            return true;
        }

        /// <summary>
        ///     The <see cref="ClearOrderItems" /> property's name.
        /// </summary>
        private RelayCommand _clearOrderItems;

        public RelayCommand ClearOrderItems
        {
            get
            {
                // Cancels every item in the filtered cart at once. It requires a closed billing
                // panel, CanInstantlyCancel, and a cart for which
                // SalesUtilities.ContainsBalancedOrderItems reports false; otherwise a MessageBox
                // says that emptying is not possible. After a Yes in the warning dialog, all items
                // are sent together through BulkInsertCancellations.
                return _clearOrderItems ?? (_clearOrderItems = new RelayCommand(async () =>
                {
                    if (ShowBilling) return;

                    if (!_httpDataService.ActiveUser.CanInstantlyCancel)
                    {
                        return;
                    }

                    if (!SalesUtilities.ContainsBalancedOrderItems(ShoppingCartView.Cast<CompositeOrderItem>().ToList()))
                    {
                        var reversalMessage = new ReversalMessage(ReversalMessage.ReversalType.InstantCancel, "Warning");
                        MessengerInstance.Send(reversalMessage);

                        if (reversalMessage.State == DialogMessage.DialogState.Yes)
                        {
                            List<ReturnedOrderItem> insertReturnedList = new List<ReturnedOrderItem>();
                            foreach (CompositeOrderItem orderItem in ShoppingCartView.Cast<CompositeOrderItem>().ToList())
                            {
                                string adds = string.Empty;
                                foreach (ProductAddition addition in orderItem.ProductAdditionsList)
                                {
                                    // Additions are joined without a separator, as in the single
                                    // instant cancellation.
                                    adds += addition;
                                }
                                insertReturnedList.Add(new ReturnedOrderItem
                                {
                                    Comment = orderItem.Comment,
                                    Course = orderItem.CourseNumber,
                                    Date = DateUtility.ToMillisecondEpoch(DateTime.Now),
                                    Id = orderItem.Id,
                                    IsDiscounted = orderItem.ProductDiscount > 0,
                                    IsHappyHour = orderItem.IsHappyHour,
                                    ItemIdName = orderItem.OrderIdName,
                                    ProductPlu = orderItem.Plu,
                                    ProductAdditions = adds,
                                    ProductId = orderItem.ProductId,
                                    ProductCount = orderItem.ProductCount,
                                    ProductDiscount = orderItem.ProductDiscount,
                                    ProductName = orderItem.ProductName,
                                    ProductPrice = orderItem.ProductPrice,
                                    ProductSupplementName = orderItem.ProductSupplementName,
                                    ProductTax = orderItem.ProductTax,
                                    ReversalComment = "MassenSofortStorno",
                                    ReversalDate = DateUtility.ToMillisecondEpoch(DateTime.Now),
                                    ReversalUserId = _httpDataService.ActiveUser.Id,
                                    ReversalUserName = _httpDataService.ActiveUser.Name,
                                    Seat = orderItem.PlaceNumber,
                                    LevelDetailId = _httpDataService.ActiveLevelDetail.Id,
                                    LevelDetailName = _httpDataService.ActiveLevelDetail.Name,
                                    UserId = _httpDataService.ActiveUser.Id,
                                    UserName = _httpDataService.ActiveUser.Name,
                                    IsInstantReversal = true
                                });
                            }
                            try
                            {
                                // On success, every order with the active level detail's Id as
                                // TableId is removed. ToList takes a copy first, because removing
                                // from Orders while enumerating it would throw. Removal goes by
                                // TableId, whereas the cart view may have matched items by
                                // TableName. A false result leaves the cart untouched.
                                if (await _httpDataService.BulkInsertCancellations(insertReturnedList))
                                {
                                    // ReSharper disable once PossibleNullReferenceException
                                    foreach (var removed in _httpDataService.Orders.Where(
                                        x => x.TableId == _httpDataService.ActiveLevelDetail.Id).ToList())
                                    {
                                        _httpDataService.Orders.Remove(removed);
                                    }
                                    CalcSum();
                                }
                            }
                            catch (Exception ex)
                            {
                                // If the bulk call throws, the cart is rebuilt from the server so
                                // that it shows whatever state the server kept.
                                _httpDataService.Orders = new ObservableCollection<CompositeOrderItem>(
                                    AsyncHelpers.RunSync(_httpDataService.GetCompositeOrderItems));
                                ShoppingCartView = CollectionViewSource.GetDefaultView(_httpDataService.Orders);
                                ShoppingCartView.Filter = ShoppingCartFilter;
                                ShoppingCartView.Refresh();
                            }
                        }
                    }
                    else
                    {
                        MessageBox.Show("Bestellung enthaellt Artiekl fuer die bereits ein Saldo durchgefuehrt wurde", "Entleeren nicht moeglich");
                    }
                }));
            }
        }

        //ui settings

        public RelayCommand ProductFontPlus
        {
            // Each layout command below is created anew on every read and changes its size by 1
            // with no lower or upper limit, so repeated minus steps can reach 0 or below. The
            // values stay in memory until SaveUi writes them or CancelUi restores the saved ones.
            get
            {
                return new RelayCommand(() =>
                {
                    ProductFontSize += 1;
                });
            }
        }

        public RelayCommand ProductFontMinus
        {
            get
            {
                return new RelayCommand(() =>
                {
                    ProductFontSize -= 1;
                });
            }
        }

        public RelayCommand ProductWidthPlus
        {
            get
            {
                return new RelayCommand(() =>
                {
                    ProductWidth += 1;
                });
            }
        }

        public RelayCommand ProductWidthMinus
        {
            get
            {
                return new RelayCommand(() =>
                {
                    ProductWidth -= 1;
                });
            }
        }

        public RelayCommand ProductHeightPlus
        {
            get
            {
                return new RelayCommand(() =>
                {
                    ProductHeight += 1;
                });
            }
        }

        public RelayCommand ProductHeightMinus
        {
            get
            {
                return new RelayCommand(() =>
                {
                    ProductHeight -= 1;
                });
            }
        }

        public RelayCommand CategoriesWidthPlus
        {
            get
            {
                return new RelayCommand(() =>
                {
                    CategoryWidth += 1;
                });
            }
        }

        public RelayCommand CategoriesWidthMinus
        {
            get
            {
                return new RelayCommand(() =>
                {
                    CategoryWidth -= 1;
                });
            }
        }

        public RelayCommand CategoriesHeightPlus
        {
            get
            {
                return new RelayCommand(() =>
                {
                    CategoryHeight += 1;
                });
            }
        }

        public RelayCommand CategoriesHeighthMinus
        {
            get
            {
                return new RelayCommand(() =>
                {
                    CategoryHeight -= 1;
                });
            }
        }

        public RelayCommand CategoriesFontPlus
        {
            get
            {
                return new RelayCommand(() =>
                {
                    CategoryFontSize += 1;
                });
            }
        }

        public RelayCommand CategoriesFontMinus
        {
            get
            {
                return new RelayCommand(() =>
                {
                    CategoryFontSize -= 1;
                });
            }
        }

        public RelayCommand ReceiptFontPlus
        {
            get
            {
                return new RelayCommand(() =>
                {
                    ReceiptFontSize += 1;
                });
            }
        }
        public RelayCommand ReceiptFontMinus
        {
            get
            {
                return new RelayCommand(() =>
                {
                    ReceiptFontSize -= 1;
                });
            }
        }

        public RelayCommand ReceiptHeightPlus
        {
            get
            {
                return new RelayCommand(() =>
                {
                    ReceiptHeight += 1;
                });
            }
        }
        public RelayCommand ReceiptHeightMinus
        {
            get
            {
                return new RelayCommand(() =>
                {
                    ReceiptHeight -= 1;
                });
            }
        }

        public RelayCommand ReceiptWidthPlus
        {
            get
            {
                // Adds to the width as read, so a stored 0, which reads as 50, becomes 51.
                return new RelayCommand(() =>
                {
                    ReceiptWidth += 1;
                });
            }
        }
        public RelayCommand ReceiptWidthMinus
        {
            get
            {
                // The ReceiptWidth getter maps 0 to 50, so decreasing a width of 1 gives 0, which
                // reads back as 50; the next decrease then starts from 50 and gives 49.
                return new RelayCommand(() =>
                {
                    ReceiptWidth -= 1;
                });
            }
        }


        public RelayCommand QuickFunctionsHeightPlus
        {
            get
            {
                return new RelayCommand(() =>
                {
                    QuickFunctionsHeight += 1;
                });
            }
        }

        public RelayCommand QuickFunctionsHeightMinus
        {
            get
            {
                return new RelayCommand(() =>
                {
                    QuickFunctionsHeight -= 1;
                }); }
        }

        public RelayCommand ShowCustomizeProducts
        {
            get
            {
                // Each of the three customize commands makes exactly one of the product, category
                // and cart customizing panels visible and collapses the other two.
                return new RelayCommand(() =>
                {
                    CategoriesCustomizing = Visibility.Collapsed;
                    ShoppingCartCustomizing = Visibility.Collapsed;
                    ProductCustomizing = Visibility.Visible;
                });
            }
        }

        public RelayCommand ShowCustomizeCategories
        {
            get
            {
                return new RelayCommand(() =>
                {
                    ProductCustomizing = Visibility.Collapsed;
                    ShoppingCartCustomizing = Visibility.Collapsed;
                    CategoriesCustomizing = Visibility.Visible;
                });
            }
        }

        public RelayCommand ShowCustomizeShoppingCart
        {
            get
            {
                return new RelayCommand(() =>
                {
                    ProductCustomizing = Visibility.Collapsed;
                    CategoriesCustomizing = Visibility.Collapsed;
                    ShoppingCartCustomizing = Visibility.Visible;
                });
            }
        }

        public RelayCommand SaveUi
        {
            get
            {
                // Copies the current layout sizes into the user settings and writes them as XML
                // into a folder under the user's personal documents folder, in a file named after
                // the active user's Id. It then closes the quick settings. The background is not
                // copied here, so it is saved with whatever value _uiValues already holds.
                return new RelayCommand(() =>
                {
                    _uiValues.SalesPageProductHight = ProductHeight;
                    _uiValues.SalesPageProductWidth = ProductWidth;
                    _uiValues.SalesPageProductFontSize = ProductFontSize;
                    _uiValues.SalesPageCategorieWidth = CategoryWidth;
                    _uiValues.SalesPageCategorieHeight = CategoryHeight;
                    _uiValues.SalesPageCategorieFontSize = CategoryFontSize;
                    _uiValues.SalesPageReceiptWidth = ReceiptWidth;
                    _uiValues.SalesPageReceiptHeight = ReceiptHeight;
                    _uiValues.SalesPageReceiptFontSize = ReceiptFontSize;
                    _uiValues.SalesPageQuickFunctionsHeight = QuickFunctionsHeight;

                    Utility.Serializer.ToXml(_uiValues, Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\BlitzKasseSettings\\" + _httpDataService.ActiveUser.Id.ToString());

                    QuickSettingsVisiblity = Visibility.Collapsed;
                });
            }
        }

        public RelayCommand CancelUi
        {
            get { return new RelayCommand(() =>
            {
                // Discards unsaved layout changes by reloading every size and the background from
                // the last loaded or saved settings. A background string that BrushConverter
                // cannot convert is ignored, and the current background stays.
                QuickSettingsVisiblity = Visibility.Collapsed;
                ProductHeight = _uiValues.SalesPageProductHight;
                ProductWidth = _uiValues.SalesPageProductWidth;
                ProductFontSize = _uiValues.SalesPageProductFontSize;
                CategoryWidth = _uiValues.SalesPageCategorieWidth;
                CategoryHeight = _uiValues.SalesPageCategorieHeight;
                CategoryFontSize = _uiValues.SalesPageCategorieFontSize;
                ReceiptWidth = _uiValues.SalesPageReceiptWidth;
                ReceiptHeight = _uiValues.SalesPageReceiptHeight;
                ReceiptFontSize = _uiValues.SalesPageReceiptFontSize;
                QuickFunctionsHeight = _uiValues.SalesPageQuickFunctionsHeight;
                    try
                    {
                        var converter = new BrushConverter();
                        Background = (SolidColorBrush)converter.ConvertFrom(_uiValues.SalesPageBackground);
                        BackgroundString = _uiValues.SalesPageBackground;
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
            }); }
        }

        public RelayCommand ShowUiSettings
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Any value other than Collapsed, including Hidden, toggles to Collapsed.
                    QuickSettingsVisiblity = (QuickSettingsVisiblity == Visibility.Collapsed)
                        ? Visibility.Visible : Visibility.Collapsed;
                });
            }
        }

        private RelayCommand<EventArgs> _captureKeyPress;

        public RelayCommand<EventArgs> CaptureKeyPress
        {
            get
            {
                // Treats fast key sequences as barcode scans. A gap of more than 100 ms since the
                // previous key starts a new buffer. Each key contributes the second character of
                // its Key name; for example, Key.D4 gives 4. A key whose name has one character,
                // such as Key.A, throws on the index and is dropped by the outer catch, which also
                // skips the timestamp update. When Return arrives, the buffer without its last
                // character is looked up as a barcode. The first matching product is added through
                // ExecuteSelectProduct.
                return _captureKeyPress ?? (_captureKeyPress = new RelayCommand<EventArgs>(async delegate (EventArgs param)
                {
                    try
                    {
                        // _lastKeystroke starts at the default DateTime, so the first key ever
                        // pressed always starts a fresh buffer.
                        if ((DateTime.Now - _lastKeystroke).TotalMilliseconds > 100)
                            _barcode.Clear();
                        _barcode.Add(((KeyEventArgs)param).Key.ToString()[1]);
                        _lastKeystroke = DateTime.Now;
                        if (((KeyEventArgs)param).Key == Key.Return && _barcode.Count > 0)
                        {
                            var code = new string(_barcode.ToArray());
                            // Return itself was added to the buffer as e, the second character of
                            // its name, and this line removes it. For example, keys D1, D2, D3 and
                            // Return give 123e and then 123.
                            code = code.Remove(code.Length - 1, 1); //remove \r from barcode end

                            try
                            {
                                // An empty result throws on [0] and lands in the catch below,
                                // which shows the no-article popup. Any other failure while adding
                                // the product shows the same popup.
                                Product product = (await _httpDataService.GetProductsByBarcode(code))[0];

                                ProductOrderWrapper productOrderWrapper = ExecuteSelectProduct(product);
                                CompositeOrderItem compositeOrderItem =
                                    await _httpDataService.AddOrderAsync(productOrderWrapper);
                                if (compositeOrderItem == null) return;
                                _httpDataService.Orders.Add(compositeOrderItem);
                                // CalcSum runs here and again through the ActiveOrderItem setter
                                // on the next line.
                                CalcSum();
                                ActiveOrderItem = ShoppingCartView.Cast<CompositeOrderItem>().ToList().Last();
                                ActiveSupplementName = string.Empty;
                            }
                            catch (Exception)
                            {
                                MessengerInstance.Send(new PopupMessage() { Payload = "Es befindet sich KEIN Artikel mit diesem Barcode in der Datenbank" });
                                return;
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }

                }));
            }
        }

        public Visibility ShowConsisted
        {
            get { return _showConsisted; }
            set
            {
                _showConsisted = value;
                RaisePropertyChanged("ShowConsisted");
            }
        }

        /// <summary>
        /// Read from HeaderViewModel in the constructor; PaymentCommand02 uses it to pick its
        /// payment action.
        /// </summary>
        private string SoftwareEdition { get; set; }
        /// <summary>
        /// The data service's configuration as of construction; ExecuteSendSaldo reads its
        /// after-order flags from here.
        /// </summary>
        private Config Configuration { get; set; }
        private Visibility _showConsisted;
        /// <summary>
        /// Characters collected by CaptureKeyPress for the scan in progress.
        /// </summary>
        private readonly List<char> _barcode;
        private DateTime _lastKeystroke;
        private ICollectionView _shoppingCartView;
        private readonly IDataService _dataService;
        private readonly IFrameNavigationService _navigationService;
        private readonly IHttpDataService _httpDataService;
        private readonly IDeviceService _deviceService;

        /// <summary>
        /// Order matters in this constructor. The services come first because almost every later
        /// step reads them. ActiveArea is written through its field, because its setter refreshes
        /// CategoriesView, which does not exist yet. ActiveCategory can go through its setter only
        /// because that setter tolerates a null ProductsView. SetUi then overwrites the default
        /// sizes. ShoppingCartView must exist before RefreshOrderItemsAsync, which sets ActiveArea
        /// through its setter and calls CalcSum.
        /// </summary>
        public SalesPageViewModel()
        {
            _httpDataService = ServiceLocator.Current.GetInstance<IHttpDataService>();
            _navigationService = ServiceLocator.Current.GetInstance<IFrameNavigationService>();
            _dataService = ServiceLocator.Current.GetInstance<IDataService>();
            _deviceService = ServiceLocator.Current.GetInstance<IDeviceService>();
            
            // A new list holding the chain entries as they are now, so later additions to or
            // removals from the data service's list are not seen by SelectProduct.
            ProductChains = new List<ChainedProduct>(_httpDataService.ProductChains);
            Configuration = _httpDataService.CurrentConfig;

            ShowConsisted = Visibility.Visible;

            Coordinator = ServiceLocator.Current.GetInstance<IDialogCoordinator>();
            ActiveCategory = new Category();
            _barcode = new List<char>();
            _selectedCategory = new Category();
            _multipleSelectProduct = new Product();
            _activeOrderItem = new CompositeOrderItem();
            _activeArea = new Area();
            _orderCaption = "Faktura abschliessen";
            _enableInput = false;
            ToAddProductCount = 1;
            ProductCustomizing = Visibility.Collapsed;
            CategoriesCustomizing = Visibility.Collapsed;
            ShoppingCartCustomizing = Visibility.Collapsed;
            // Defaults only; SetUi replaces them with the stored user settings a few lines later.
            QuickFunctionsHeight = 60f;
            ProductFontSize = 18f;
            ProductWidth = 50f;
            ProductHeight = 20f;
            CategoryWidth = 40f;
            CategoryHeight = 25f;
            CategoryFontSize = 16f;
            ReceiptWidth = 50f;
            ReceiptHeight = 300f;
            ReceiptFontSize = 16f;
            QuickSettingsVisiblity = Visibility.Collapsed;
            _mouseDownTimer = new Stopwatch();
            _productScrollVerticalOffset = 0;
            _categorieScrollVerticalOffset = 0;

            SetUi();
            SoftwareEdition = ServiceLocator.Current.GetInstance<HeaderViewModel>().SoftwareEdition;

            ShoppingCartView = CollectionViewSource.GetDefaultView(_httpDataService.Orders);

            ShoppingCartView.Filter = ShoppingCartFilter;

            AreasView = CollectionViewSource.GetDefaultView(_httpDataService.Areas);

            CategoriesView = CollectionViewSource.GetDefaultView(_httpDataService.Categories);
            CategoriesView.Filter = CategoriesFilter;

            // Picks the first category the area filter lets through. With the empty initial Area,
            // this is one whose Mode equals the AreaMode a new Area carries.
            // RefreshOrderItemsAsync selects the real area afterwards.
            List<Category> availableCategories = CategoriesView.Cast<Category>().ToList();
            if (availableCategories.Count != 0)
            {
                ActiveCategory = availableCategories[0];
            }

            ProductsView = CollectionViewSource.GetDefaultView(_httpDataService.Products);
            ProductsView.Filter = ProductsFilter;

            // Both captions come from the active level detail at construction.
            // RefreshOrderItemsAsync updates OrderCaption again, but not ReseatCaption.
            OrderCaption = _httpDataService.ActiveLevelDetail.Caption;
            ReseatCaption = _httpDataService.ActiveLevelDetail.Num_caption;

            EnableInput = _httpDataService.ActiveUser.EnableInputInSalespage;
            RefreshOrderItemsAsync();
        }

        /// <summary>
        /// Asks the data service for the active user's stored layout and copies it into the bound
        /// properties. The lines after GetUiSetup read _uiValues, so they expect OnUiSetupLoaded to
        /// have run before GetUiSetup returns. The settings are then written back to the per-user
        /// XML file, the same path SaveUi uses.
        /// </summary>
        public void SetUi()
        {
            _dataService.GetUiSetup(OnUiSetupLoaded, _httpDataService.ActiveUser.Id);
            ProductHeight = _uiValues.SalesPageProductHight;
            ProductWidth = _uiValues.SalesPageProductWidth;
            ProductFontSize = _uiValues.SalesPageProductFontSize;
            CategoryWidth = _uiValues.SalesPageCategorieWidth;
            CategoryHeight = _uiValues.SalesPageCategorieHeight;
            CategoryFontSize = _uiValues.SalesPageCategorieFontSize;
            ReceiptWidth = _uiValues.SalesPageReceiptWidth;
            ReceiptHeight = _uiValues.SalesPageReceiptHeight;
            ReceiptFontSize = _uiValues.SalesPageReceiptFontSize;
            QuickFunctionsHeight = _uiValues.SalesPageQuickFunctionsHeight;
            try
            {
                var converter = new BrushConverter();
                // A background string that BrushConverter cannot convert leaves Background and
                // BackgroundString unchanged.
                Background = (SolidColorBrush)converter.ConvertFrom(_uiValues.SalesPageBackground);
                BackgroundString = _uiValues.SalesPageBackground;
            }
            catch (Exception)
            {
                // ignored
            }
            Utility.Serializer.ToXml(_uiValues, Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\BlitzKasseSettings\\" + _httpDataService.ActiveUser.Id.ToString());

        }

        /// <summary>
        /// Runs synchronously. It refreshes the caption, picks the area whose AreaMode equals the
        /// active level's ModeId (falling back to the first area), then refreshes the cart and the
        /// sum. If that throws, for example with an empty Areas list, it walks all areas and keeps
        /// the last one that has at least one category of its mode. For example, with areas A and B
        /// that both have categories, B ends up active.
        /// </summary>
        public void RefreshOrderItemsAsync()
        {
            OrderCaption = _httpDataService.ActiveLevelDetail.Caption;
            try
            {
                Area area = _httpDataService.Areas.FirstOrDefault(x => x.AreaMode == _httpDataService.ActiveLevel.ModeId) ?? _httpDataService.Areas[0];

                // ReSharper disable once PossibleNullReferenceException
                ActiveArea = area;

                ShoppingCartView.Refresh();
                CalcSum();
            }
            catch (Exception)
            {
                foreach (Area area in _httpDataService.Areas)
                {
                    if (_httpDataService.Categories.Any(x => x.Mode == area.AreaMode))
                    {
                        ActiveArea = area;
                    }
                }
                ShoppingCartView.Refresh();
                CalcSum();
            }
        }

        /// <summary>
        ///     Baut die Warenkorb-Ansicht neu aus den Bestellungen des Servers (nach Änderungen an HttpDataService.Orders).
        /// </summary>
        public void UpdateOrders()
        {
            // Needed after Orders is replaced by a new collection, because the new default view
            // has no filter until ShoppingCartFilter is attached again.
            ShoppingCartView = CollectionViewSource.GetDefaultView(_httpDataService.Orders);
            ShoppingCartView.Filter = ShoppingCartFilter;
            ShoppingCartView.Refresh();
        }

        /// <summary>
        /// Adds up ProductCount and FullPrice over the filtered cart, so only the active level
        /// detail's items count. For example, lines with counts 2 and 1 and FullPrice 7.00 and 3.50
        /// give CountProducts 3 and Sum 10.50. Sum is zeroed first and raised on every step, so
        /// bindings briefly see partial totals; the final RaisePropertyChanged announces the
        /// finished value.
        /// </summary>
        public void CalcSum()
        {
            Sum = 0;
            int count = 0;
            foreach (CompositeOrderItem compositeOrderItem in ShoppingCartView.Cast<CompositeOrderItem>().ToList())
            {
                count += compositeOrderItem.ProductCount;
                Sum += compositeOrderItem.FullPrice;
            }

            CountProducts = count;
            RaisePropertyChanged("Sum");
        }

        /// <summary>
        /// Callback for GetUiSetup. The error argument is not examined, so whatever uiValues
        /// arrives is stored.
        /// </summary>
        void OnUiSetupLoaded(UserSettings uiValues, Exception error)
        {
            _uiValues = uiValues;
        }
    }
}
