/*
 * Code-behind for a sales page that ties a few view events to the SalesPageViewModel obtained from
 * the service locator. On load it copies the view model's active area into the mode selector, and
 * each scroll of the categories viewer sends the scrollable height back to the view model. Up and
 * down buttons step that viewer by 100 units within its range. A right-click on the cart opens a
 * modal order-properties window and then re-registers that window's view model. Most other
 * handlers have empty bodies.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CyriLix.ViewModel;
using GalaSoft.MvvmLight.Ioc;
using MahApps.Metro.Controls;
using Microsoft.Practices.ServiceLocation;

namespace Fenviza.View.Pages
{
    /// <summary>
    /// Interaction logic for SalesPageAlternate.xaml
    /// </summary>
    public partial class SalesPageAlternate
    {
        private DateTime _lastKeystroke = new DateTime(0);

        public SalesPageAlternate()
        {
            InitializeComponent();
        }

        private readonly List<char> _barcode = new List<char>();

        private void OnManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            // Marking the event handled stops WPF's default boundary feedback, in which the whole
            // window shifts when a touch manipulation runs past the end of a scrollable area.
            e.Handled = true;
        }

        private void SalesPage_KeyDown(object sender, KeyEventArgs e)
        {
        }


        private void Tile_Click(object sender, RoutedEventArgs e)
        {
            ModeSelector.IsDropDownOpen = true;
        }

        private void CartlistBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void BillingFlyout_IsOpenChanged(object sender, RoutedEventArgs e)
        {
           
        }

        private void AdditionsFlyout_IsOpenChanged(object sender, RoutedEventArgs e)
        {
        }

        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // The view model is fetched through the service locator on each scroll change rather
            // than kept in a field.
            CyriLix.ViewModel.SalesPageViewModel viewModel = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<CyriLix.ViewModel.SalesPageViewModel>();
            // ScrollableHeight is how far the category list can scroll; it is zero when all
            // content fits, which tells the view model that no scrolling is possible.
            viewModel.CategoriesScrollableHeight = ScrollViewer.ScrollableHeight;

        }

        private void ModeSelector_DropDownClosed(object sender, EventArgs e)
        {
        }

        private void SalesPage_Loaded_1(object sender, RoutedEventArgs e)
        {
            CyriLix.ViewModel.SalesPageViewModel viewModel = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<CyriLix.ViewModel.SalesPageViewModel>();
            // Pre-selects the view model's active area in the mode selector; this runs on every
            // Loaded event, so a page that is reloaded picks up the current area again.
            ModeSelector.SelectedItem = viewModel.ActiveArea;
        }

        private void SalesPage_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private void CatUpButton_Click(object sender, RoutedEventArgs e)
        {
            // Scrolls up only when not already at the top; ScrollToVerticalOffset keeps the offset
            // within range, so an offset of 40 ends at 0 rather than -60.
            if(ScrollViewer.VerticalOffset>0)
            {
                ScrollViewer.ScrollToVerticalOffset(ScrollViewer.VerticalOffset-100);
            }
        }

        private void CatDownButton_Click(object sender, RoutedEventArgs e)
        {
            // Scrolls down only while the offset is below ScrollableHeight; with a height of 250
            // and an offset of 200, the request for 300 is limited to 250.
            if(ScrollViewer.ScrollableHeight > ScrollViewer.VerticalOffset)
            {
                ScrollViewer.ScrollToVerticalOffset(ScrollViewer.VerticalOffset + 100);
            }
        }

        private void BillingMisc_IsOpenChanged(object sender, RoutedEventArgs e)
        {
        }

        private void PluFlyout_IsOpenChanged(object sender, RoutedEventArgs e)
        {
        }

        private void CartlistBox_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // An empty cart has no line to act on, so no window opens.
            if (CartlistBox.Items.Count == 0)
                return;

            // With nothing selected, the first cart item becomes selected before the window opens.
            if (CartlistBox.SelectedItems.Count == 0)
                CartlistBox.SelectedIndex = 0;

            OrderProperties orderPropertiesWindow = new OrderProperties();
            orderPropertiesWindow.Topmost = true;

            // ShowDialog blocks until the window closes, so the re-registration below runs only
            // after the user has finished with it.
            orderPropertiesWindow.ShowDialog();

            // Unregistering and then registering again discards the container's cached
            // OrderPropertiesViewModel, so the next window gets a new instance instead of the
            // previous state.
            SimpleIoc.Default.Unregister<OrderPropertiesViewModel>();
            SimpleIoc.Default.Register<OrderPropertiesViewModel>();

          
        }

       

    
        private void SalesPage_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void BillingFlyout_ClosingFinished(object sender, RoutedEventArgs e)
        {
        }

        private void SalesPage_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            
        }
    }
}
