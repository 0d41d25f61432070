/*
 * Runs the sales screen of a point-of-sale form: category buttons lead to a paged grid of 40
 * product buttons, and pressing a product builds an order through Program.DataService and appends
 * the result to the shared Orders collection that the cart grid displays. The cart is always
 * changed in a fixed order: the data service call comes first, then the in-memory Orders list,
 * then the sum and count labels, and then the customer display. The customer display is skipped
 * whenever the configured handle contains "nicht vorhanden" in any letter case. The numeric keypad
 * collects digits in PluText, and the next product press uses them as its quantity.
 */
using IxnoNo;
using IxnoNo.Converters;
using IxnoNo.Utility;
using IxnoNo.Wrappers;
using ExpressKasseHandelNet.Wrappers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ExpressKasseHandelNet
{
	public partial class SalesPage : Form
	{
		private FontAdjustmentWrapper FontSettings { get; set; } = new FontAdjustmentWrapper();

		private string FontAdjustmentPath { get; set; }

		/// <summary>
		/// Set by SelectCategory_Click, and read by every paging method to filter Products by
		/// category id.
		/// </summary>
		private Category ActiveCategory { get; set; }

		private int CategoryPageIndex { get; set; }

		/// <summary>
		/// One-based number of the product page currently shown. ProductsScrollForward increments
		/// it and ProductsScrollBack decrements it. Only buttonToCategories_Click resets it to 1.
		/// </summary>
		private int ProductPageIndex { get; set; } = 1;

		/// <summary>
		/// Count to use for the next AddProduct call. Zero means 1, and AddProduct resets it to 0
		/// after each use.
		/// </summary>
		private int Quantity { get; set; }

		private Timer UpdateClockTimer { get; set; }

		private bool EanEntry { get; set; }

		private DateTime _lastKeystroke;
		private readonly List<char> _barcode = new List<char>();

		private IContainer components;

		public SalesPage()
		{
			this.InitializeComponent();
		}
		
		private void NumKey_Click(object sender, EventArgs e)
		{
			// The button's Tag holds the digit to append, so every keypad button needs a string
			// Tag or this cast throws.
			string tag = (string)((Button)sender).Tag;
			this.PluText.Text += tag;
			this.ShoppingCartDisplay.Focus();
		}

		private void DeleteOrderItem_Click(object sender, EventArgs e)
		{
			// Without the cancel permission, or without a selected row, the click does nothing.
			if (Program.DataService.ActiveUser.CanCancelOrders)
			{
				if (ShoppingCartDisplay.SelectedRows.Count != 0)
				{
					CompositeOrderItem item = (CompositeOrderItem)ShoppingCartDisplay.SelectedRows[0].DataBoundItem;

                    // Copies the cart line into a cancellation record stamped with the current
                    // user and the current time as both Date and ReversalDate. The comment, level
                    // id and level name are fixed values.
                    var cancellation = new ReturnedOrderItem
                    {
                        Comment = item.Comment,
                        Course = item.CourseNumber,
                        Date = DateTime.Now.ToMillisecondEpoch(),
                        Id = item.Id,
                        IsDiscounted = item.ProductDiscount > 0,
                        IsHappyHour = item.IsHappyHour,
                        ItemIdName = item.OrderIdName,
                        ProductPlu = item.Plu,
                        ProductAdditions = string.Empty,
                        ProductId = item.ProductId,
                        ProductCount = item.ProductCount,
                        ProductDiscount = item.ProductDiscount,
                        ProductName = item.ProductName,
                        ProductPrice = item.ProductPrice,
                        ProductSupplementName = item.ProductSupplementName,
                        ProductTax = item.ProductTax,
                        ReversalComment = "SofortStorno",
                        ReversalDate = DateTime.Now.ToMillisecondEpoch(),
                        ReversalUserId = Program.DataService.ActiveUser.Id,
                        ReversalUserName = Program.DataService.ActiveUser.Name,
                        Seat = item.PlaceNumber,
                        LevelDetailId = -120,
                        LevelDetailName = "SofortVerkauf",
                        UserId = Program.DataService.ActiveUser.Id,
                        UserName = Program.DataService.ActiveUser.Name,
                        IsInstantReversal = true
                    };

                    // The cancellation is stored before the cart is touched. If the insert returns
                    // false or throws, the item stays in the cart and the labels are not updated.
                    try
                    {
                        if (!Program.DataService.InsertCancellation(cancellation))
                            return;
                    }
                    catch (Exception) { return; }

                    Program.DataService.Orders.Remove(item);
					ShoppingCartDisplay.Focus();
					UpdateSumAndCount();

					if(!Program.DataService.CurrentConfig.CustomerDisplayHandle.ToLower().Contains("nicht vorhanden"))
						PrintToCustomerDisplay("POSITION STORNO");
				}
			}
		}

		private void ClearOrders_Click(object sender, EventArgs e)
		{
			if (Program.DataService.ActiveUser.CanCancelOrders)
			{
				// An empty grid returns before any cancellation is written.
				if (ShoppingCartDisplay.RowCount == 0) return;

				// Writes one cancellation per order line. If one fails, the method returns at
				// once: the earlier lines are already recorded, but the cart is not cleared and
				// nothing is refreshed.
				foreach(var orderItem in Program.DataService.Orders)
				{
                    var cancellation = new ReturnedOrderItem
                    {
                        Comment = orderItem.Comment,
                        Course = orderItem.CourseNumber,
                        Date = DateTime.Now.ToMillisecondEpoch(),
                        Id = orderItem.Id,
                        IsDiscounted = orderItem.ProductDiscount > 0,
                        IsHappyHour = orderItem.IsHappyHour,
                        ItemIdName = orderItem.OrderIdName,
                        ProductPlu = orderItem.Plu,
                        ProductAdditions = string.Empty,
                        ProductId = orderItem.ProductId,
                        ProductCount = orderItem.ProductCount,
                        ProductDiscount = orderItem.ProductDiscount,
                        ProductName = orderItem.ProductName,
                        ProductPrice = orderItem.ProductPrice,
                        ProductSupplementName = orderItem.ProductSupplementName,
                        ProductTax = orderItem.ProductTax,
                        ReversalComment = "SofortStorno",
                        ReversalDate = DateTime.Now.ToMillisecondEpoch(),
                        ReversalUserId = Program.DataService.ActiveUser.Id,
                        ReversalUserName = Program.DataService.ActiveUser.Name,
                        Seat = orderItem.PlaceNumber,
                        LevelDetailId = -120,
                        LevelDetailName = "SofortVerkauf",
                        UserId = Program.DataService.ActiveUser.Id,
                        UserName = Program.DataService.ActiveUser.Name,
                        IsInstantReversal = true
                    };

                    try
                    {
                        if (!Program.DataService.InsertCancellation(cancellation))
                            return;
                    }
                    catch (Exception) { return; }
                }
				
				Program.DataService.Orders.Clear();
				ShoppingCartDisplay.Focus();
				UpdateSumAndCount();

				if(!Program.DataService.CurrentConfig.CustomerDisplayHandle.ToLower().Contains("nicht vorhanden"))
					PrintToCustomerDisplay("WARENKORB STORNO");
			}
		}

		private void ClockTimer_Tick(object sender, EventArgs e)
		{
			// Shows only hours and minutes in 24-hour format.
			this.ClockLabel.Text = DateTime.Now.ToString("HH:mm");
		}

		private void Exit_Click(object sender, EventArgs e)
		{
			// Closes the customer display, when one is configured, before ending the whole
			// application.
			if (!Program.DataService.CurrentConfig.CustomerDisplayHandle.ToLower().Contains("nicht vorhanden"))
				Program.DataService.PrintToCustomerDisplayClosed();
			
			Application.Exit();
		}

		private void SelectCategory_Click(object sender, EventArgs e)
		{
			ActiveCategory = (Category) ((Button) sender).Tag;

			// A category with no products shows a message and stays on the category tab (tab 0).
			// Otherwise the first page is filled and the product tab (tab 1) is shown.
			if (Program.DataService.Products.Where(x => x.CategoryId == ActiveCategory.Id).Count() > 0)
			{
				PopulateProducts();
				tabControlSelector.SelectTab(1);
			}
			else
			{
				MessageBox.Show("Warengruppe is leer!");
				tabControlSelector.SelectTab(0);
			}

			ShoppingCartDisplay.Focus();
		}

        private void buttonToCategories_Click(object sender, EventArgs e)
		{
			tabControlSelector.SelectTab(0);
			// Resetting to 1 here is the only thing that makes the next category open at page
			// paging state 1.
			ProductPageIndex = 1;
			ShoppingCartDisplay.Focus();
		}

		private void SelectorBack_Click(object sender, EventArgs e)
		{
			// Paging applies only on the product tab; on the category tab these buttons only
			// return focus to the grid.
			if (tabControlSelector.SelectedIndex != 0)
				ProductsScrollBack();

			ShoppingCartDisplay.Focus();
		}

		private void SelectorForward_Click(object sender, EventArgs e)
		{
			if (tabControlSelector.SelectedIndex != 0)
				ProductsScrollForward();

			ShoppingCartDisplay.Focus();
		}

		private void SelectProduct_Click(object sender, EventArgs e)
		{
			Product selectedProduct = (Product) ((Button) sender).Tag;
			// A holding set adds itself plus each chained product from the data service. The
			// PluText quantity is not parsed in this branch, so each item uses the current
			// Quantity, or 1 if it is 0. The first AddProduct then resets Quantity, so the later
			// items get 1 each.
			if (selectedProduct.IsHoldingSet)
			{
				List<Product> products = new List<Product>
				                         {
				                         	selectedProduct
				                         };
				products.AddRange(Program.DataService.GetChainedProducts(selectedProduct.WrapProduct()).UnwrapProductCollection());
				foreach (Product item in products)
				{
					AddProduct(item);
				}

				ShoppingCartDisplay.Focus();
			}
			else
			{
				if (!string.IsNullOrWhiteSpace(PluText.Text))
					Quantity = int.Parse(PluText.Text);
				AddProduct((Product) ((Button) sender).Tag);
				ShoppingCartDisplay.Focus();
			}
		}

		private void PopulateProducts()
		{
			// Products are ordered by SortId, and the same ordering is used in both scroll methods
			// so that the page offsets line up.
			List<Product> allProducts = Program.DataService.Products.Where(x => x.CategoryId == ActiveCategory.Id).OrderBy(x => x.SortId).ToList();
			// Fills at most 40 buttons. The buttons must be named buttonProduct1 to
			// buttonProduct40 inside TableLayoutProducts, and unused buttons are hidden.
			int productCount = allProducts.Count > 40 ? 40 : allProducts.Count;

			List<Product> products = allProducts.GetRange(0, productCount);
			for (int index = 0; index < 40; index++)
			{
				if (productCount > index)
				{
					TableLayoutProducts.Controls["buttonProduct" + (index + 1)].Visible = true;
					TableLayoutProducts.Controls["buttonProduct" + (index + 1)].Tag = products[index];
					TableLayoutProducts.Controls["buttonProduct" + (index + 1)].Text = products[index].Name;
					if (!string.IsNullOrWhiteSpace(products[index].ProductColor))
					{
						// An unparsable color string leaves the button's current BackColor
						// unchanged.
						try
						{
							TableLayoutProducts.Controls["buttonProduct" + (index + 1)].BackColor = ColorTranslator.FromHtml(products[index].ProductColor);
						}
						catch (Exception)
						{
						}
					}
				}
				else
				{
					TableLayoutProducts.Controls["buttonProduct" + (index + 1)].Visible = false;
				}
			}
		}

		private void ProductsScrollForward()
		{
			List<Product> allProducts = Program.DataService.Products.Where(x => x.CategoryId == ActiveCategory.Id).OrderBy(x => x.SortId).ToList();
			// ProductPageIndex pages are already shown, so this returns when no product lies
			// beyond them. Trace with 95 products: at index 1, 40 < 95 and 80 < 95, so items 40–79
			// are shown and the index becomes 2. At index 2, 120 ≥ 95, so the count is 95 − 80 =
			// 15, items 80–94 are shown and the index becomes 3. At index 3, 120 ≥ 95 and the
			// method returns.
			if ((40 * ProductPageIndex) >= allProducts.Count)
				return;

			int productCount = ((ProductPageIndex + 1) * 40) >= allProducts.Count ? allProducts.Count - (ProductPageIndex * 40) : 40;

			List<Product> products = allProducts.GetRange(40 * ProductPageIndex, productCount);
			for (int index = 0; index < 40; index++)
			{
				if (index < products.Count)
				{
					TableLayoutProducts.Controls["buttonProduct" + (index + 1)].Visible = true;
					TableLayoutProducts.Controls["buttonProduct" + (index + 1)].Tag = products[index];
					TableLayoutProducts.Controls["buttonProduct" + (index + 1)].Text = products[index].Name;
					if (!string.IsNullOrWhiteSpace(products[index].ProductColor))
						TableLayoutProducts.Controls["buttonProduct" + (index + 1)].BackColor = ColorTranslator.FromHtml(products[index].ProductColor);
				}
				else
				{
					TableLayoutProducts.Controls["buttonProduct" + (index + 1)].Visible = false;
				}
			}
			ProductPageIndex++;
		}

		private void ProductsScrollBack()
		{
			if (ProductPageIndex == 1)
				return;

			List<Product> allProducts = Program.DataService.Products.Where(x => x.CategoryId == ActiveCategory.Id).OrderBy(x => x.SortId).ToList();

			// Shows the page before the current one. Going back from index 3 takes items 40–79 and
			// sets the index to 2; going back from 2 takes items 0–39.
			List<Product> products = allProducts.GetRange(40 * (ProductPageIndex - 2), 40);
			for (int index = 0; index < 40; index++)
			{
				if (index < products.Count)
				{
					TableLayoutProducts.Controls["buttonProduct" + (index + 1)].Visible = true;
					TableLayoutProducts.Controls["buttonProduct" + (index + 1)].Tag = products[index];
					TableLayoutProducts.Controls["buttonProduct" + (index + 1)].Text = products[index].Name;
					if (!string.IsNullOrWhiteSpace(products[index].ProductColor))
						TableLayoutProducts.Controls["buttonProduct" + (index + 1)].BackColor = ColorTranslator.FromHtml(products[index].ProductColor);
				}
				else
				{
					TableLayoutProducts.Controls["buttonProduct" + (index + 1)].Visible = false;
				}
			}
			ProductPageIndex--;
		}

		private void AddProduct(Product toAdd)
		{
			// Quantity and PluText are consumed before the price dialog, so a cancelled or failed
			// add still clears the typed count.
			ProductOrderWrapper item = new ProductOrderWrapper()
			                           {
				                           Count = Quantity == 0 ? 1 : Quantity,
				                           Payload = toAdd,
				                           Supplement = String.Empty
			                           };
			Quantity = 0;
			PluText.Text = String.Empty;
			
			// The clone receives any variable price, so the catalog Product keeps its stored
			// price.
			Product product = toAdd.ShallowClone();
			
			// The dialog opens only for variable-price products. If the user cancels or leaves the
			// price empty, the item keeps the original product and its price.
			if (toAdd.HasVariablePrice && new VariablePriceSelect().ShowDialog() == DialogResult.OK && !VariablePriceSelect.Price.Equals(String.Empty))
			{
				try
				{
					product.Price = float.Parse(VariablePriceSelect.Price);
					item.Payload = product;
				}
				catch (Exception)
				{
					// A price that cannot be parsed aborts the add, and no order is created.
					return;
				}
			}
			
			// A null result means the data service did not create the order, and the cart stays
			// unchanged.
			CompositeOrderItem order = Program.DataService.AddOrderSync(item);
			if (order == null)
				return;
			
			Program.DataService.Orders.Add(order);
			// Scrolls the grid so the newly appended row is visible.
			this.ShoppingCartDisplay.FirstDisplayedScrollingRowIndex = this.ShoppingCartDisplay.RowCount - 1;
			this.ShoppingCartDisplay.Focus();

			if(!Program.DataService.CurrentConfig.CustomerDisplayHandle.ToLower().Contains("nicht vorhanden"))
				PrintToCustomerDisplay(!toAdd.HasVariablePrice ? toAdd : product);

			UpdateSumAndCount();
		}

		private void SetButtons()
		{
			this.SelectCustomer.Visible = !Program.DataService.ExpressSettings.DisableCustomerButton;
			this.Billing.Visible = !Program.DataService.ExpressSettings.DisableReceiptButton;
			this.CancelReceipt.Visible = !Program.DataService.ExpressSettings.DisableReceiptCancelButton;
			this.ReprintReceipt.Visible = !Program.DataService.ExpressSettings.DisableReprintReceiptButton;
			this.UserReport.Visible = !Program.DataService.ExpressSettings.DisableUserPullButton;
			this.DrawerPull.Visible = !Program.DataService.ExpressSettings.DisableDrawerPullButton;
			this.InputOutput.Visible = !Program.DataService.ExpressSettings.DisableDepositButton;

			// The user with Id 1 always sees the exit button, whatever DisableExitButton is set
			// to.
			if (Program.DataService.ActiveUser.Id == 1)
			{
				this.buttonExit.Visible = true;
			}
			else
			{
				this.buttonExit.Visible = !Program.DataService.ExpressSettings.DisableExitButton;
			}

			// Deposit and empties share one disable flag, so they are always shown or hidden
			// together.
			this.ButtonDeposit.Visible = !Program.DataService.ExpressSettings.DisableDepositsAndEmptiesButton;
			this.ButtonDeposit.Text = Program.DataService.ExpressSettings.DepositsCaption;
			this.ButtonEmpties.Visible = !Program.DataService.ExpressSettings.DisableDepositsAndEmptiesButton;
			this.ButtonEmpties.Text = Program.DataService.ExpressSettings.EmptiesCaption;
			this.Split.Visible = !Program.DataService.ExpressSettings.DisableSplitButton;
		}

		private void UpdateSumAndCount()
		{
			// The sum uses FullPrice with two decimals in the current culture's number format. The
			// count adds up ProductCount, not the number of rows.
			this.labelSum.Text = Program.DataService.Orders.Sum(product => product.FullPrice).ToString("N2");
			this.labelCount.Text = Program.DataService.Orders.Sum(product => product.ProductCount).ToString();
		}

        private void Logout_Click(object sender, EventArgs e)
		{
			((Login)Application.OpenForms.Cast<Form>().FirstOrDefault(form => form.Name.Equals("Login")))?.SetVisible();

			if(!Program.DataService.CurrentConfig.CustomerDisplayHandle.ToLower().Contains("nicht vorhanden"))
				Program.DataService.PrintToCustomerDisplayClosed();

			this.Close();
		}

		private void SwitchEanPlu_Click(object sender, EventArgs e)
		{
			// After toggling, the caption reads "PLU" when EanEntry is true and "EAN" when it is
			// false.
			if (EanEntry)
			{
				EanEntry = !EanEntry;
				SwitchEanPlu.Text = "EAN";
			}
			else
			{
				EanEntry = !EanEntry;
				SwitchEanPlu.Text = "PLU";
			}
		}

		private void NumMinus_Click(object sender, EventArgs e)
		{
			if (ShoppingCartDisplay.SelectedRows.Count == 0)
				return;
			
			CompositeOrderItem product = (CompositeOrderItem)ShoppingCartDisplay.SelectedRows[0].DataBoundItem;

			// The count never drops below 1. Removing a line needs DeleteOrderItem_Click.
			if (product.ProductCount != 1)
				product.ProductCount -= 1;

			// The grid is updated and refreshed by hand here, so the changed count shows on screen
			// before the totals are recomputed.
			ShoppingCartDisplay.Update();
			ShoppingCartDisplay.Refresh();

			UpdateSumAndCount();
			ShoppingCartDisplay.Focus();
		}
	}
}
