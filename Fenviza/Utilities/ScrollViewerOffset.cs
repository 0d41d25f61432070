/*
 * Attached properties let a ScrollViewer's horizontal and vertical scroll position be set from
 * XAML or a binding. When either property changes, its callback scrolls the ScrollViewer to the
 * new value.
 */
using System.Windows;
using System.Windows.Controls;

namespace Fenviza.Utilities;

class ScrollViewerOffset
    {
        /// <summary>
        /// Attached horizontal offset with a default of 0.0. Writing it scrolls the target. Reading
        /// it gives back the last value set, not the current scroll position.
        /// </summary>
        public static readonly DependencyProperty HorizontalOffsetProperty =
            DependencyProperty.RegisterAttached("HorizontalOffset", typeof(double), typeof(ScrollViewerOffset),
                new FrameworkPropertyMetadata(0.0, OnHorizontalOffsetChanged));

        public static double GetHorizontalOffset(DependencyObject d)
        {
            return (double)d.GetValue(HorizontalOffsetProperty);
        }

        public static void SetHorizontalOffset(DependencyObject d, double value)
        {
            d.SetValue(HorizontalOffsetProperty, value);
        }

        /// <summary>
        /// Runs only when the value actually changes. Setting the same offset again does not scroll
        /// back after the user has moved the view.
        /// </summary>
        private static void OnHorizontalOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Throws InvalidCastException if the property is attached to anything other than a
            // ScrollViewer.
            var scrollViewer = (ScrollViewer)d;
            scrollViewer.ScrollToHorizontalOffset((double)e.NewValue);
        }


        /// <summary>
        /// The vertical counterpart of the horizontal offset, with the same default, change
        /// callback and cast rule.
        /// </summary>
        public static readonly DependencyProperty VerticalOffsetProperty =
            DependencyProperty.RegisterAttached("VerticalOffset", typeof(double), typeof(ScrollViewerOffset),
                new FrameworkPropertyMetadata(0.0, OnVerticalOffsetChanged));



        public static double GetVerticalOffset(DependencyObject d)
        {
            return (double)d.GetValue(VerticalOffsetProperty);
        }

        public static void SetVerticalOffset(DependencyObject d, double value)
        {
            d.SetValue(VerticalOffsetProperty, value);
        }

        private static void OnVerticalOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var scrollViewer = (ScrollViewer)d;
            scrollViewer.ScrollToVerticalOffset((double)e.NewValue);
        }
    }
