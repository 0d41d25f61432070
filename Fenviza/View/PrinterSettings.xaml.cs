/*
 * Offers the installed printer names in ReceiptPrinterComboBox and SaldoPrinterComboBox. Both
 * click handlers here only close the window.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Forms;
using System.Linq;

namespace Fenviza.View {
    /// <summary>
    /// Interaction logic for PrinterSettings.xaml
    /// </summary>
    public partial class PrinterSettings : Window {
        /// <summary>
        /// Read once per window, when the field initializer runs at construction, so a printer
        /// installed later appears only in a newly opened window.
        /// </summary>
        private List<String> InstalledPrinters = System.Drawing.Printing.PrinterSettings
                                    .InstalledPrinters
                                    .Cast<string>()
                                    .ToList();

        public PrinterSettings() {
            InitializeComponent();

            // Both combo boxes share this one list instance, so they show the same names in the
            // same order.
            ReceiptPrinterComboBox.ItemsSource = InstalledPrinters;
            SaldoPrinterComboBox.ItemsSource = InstalledPrinters;
        }

        private void button_Copy_Click(object sender, RoutedEventArgs e) {
            this.Close();
        }

        private void button_Click(object sender, RoutedEventArgs e) {
            this.Close();
        }
    }
}
