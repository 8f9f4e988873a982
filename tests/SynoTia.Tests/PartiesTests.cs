/*
 * Drives the invoice form through FormDriver to check how it handles the parties. The sale,
 * purchase and pre-invoice checkboxes reshape the layout, the title and the discount boxes.
 * Finding, refreshing and picking a company or person fills the combo boxes and the detail labels,
 * and the invoice-number box accepts only some keys. Each test opens its own driver in a using
 * block, so the driver is disposed at the end of the test. The party tests read the private
 * ComboBoxSelRows array, whose rows run in step with the items of the party combo that was filled
 * last, and index it with that combo's SelectedIndex.
 */
using System.Data;
using System.Windows.Forms;
using Xunit;

namespace SynoTia.Tests
{
    // Invoice type, finding and picking the parties, the invoice-number box.
    public class PartiesTests
    {
        /// <summary>
        /// Builds an item's text in the form the tests expect the combo to show it: columns 2 and 3
        /// joined by " ، " when column 3 is non-empty, else column 2 alone. For example, "A" and
        /// "B" give "A ، B", and "A" and "" give "A". A DBNull in column 3 also converts to "", so
        /// it takes the second branch.
        /// </summary>
        static string Shown(DataRow dr)
        {
            return dr[3].ToString() != "" ? dr[2] + " ، " + dr[3] : dr[2].ToString();
        }

        [Fact]
        public void PurchaseSwapsThePartyPanelTitleAndDiscountsAndBack()
        {
            using (FormDriver d = new FormDriver())
            {
                TableLayoutPanel layout = d.Get<TableLayoutPanel>("tableLayoutPanel1");
                // The discount is typed first so that the later assert can see the purchase switch
                // clear it.
                d.Type("textBoxXDiscount2", "70");
                // Checking purchase unchecks sale, so the boxes act as a single choice; Pump is
                // called after each change and before anything is asserted.
                d.Form.checkBoxXBuy.Checked = true;
                FormDriver.Pump();
                Assert.False(d.Form.checkBoxXSell.Checked);
                Assert.Equal("فاکتور خرید", d.Form.Text);
                Assert.Equal(0, d.Get<Control>("panelExSeller").Height);
                Assert.True(d.Get<Control>("panelEx4").Height > 100);
                Assert.Equal("", d.Get<TextBox>("textBoxXDiscount2").Text);
                Assert.False(d.Get<TextBox>("textBoxXDiscount3").Enabled);
                // Switching to the pre-invoice unchecks purchase, sets layout row 1 to 158 and row
                // 2 to 0, and enables the third discount box again.
                d.Form.checkBoxXPre.Checked = true;
                FormDriver.Pump();
                Assert.False(d.Form.checkBoxXBuy.Checked);
                Assert.Equal("پیش فاکتور", d.Form.Text);
                Assert.Equal(158f, layout.RowStyles[1].Height);
                Assert.Equal(0f, layout.RowStyles[2].Height);
                Assert.True(d.Get<TextBox>("textBoxXDiscount3").Enabled);
            }
        }

        [Fact]
        public void FindAndPickAPurchaserShowsItsDetailsAndLinkedRequester()
        {
            using (FormDriver d = new FormDriver())
            {
                ComboBox purchaser = d.Get<ComboBox>("comboBoxExPurchaserName");
                // With this data, part of a name narrows the list to two matching parties.
                purchaser.Text = "شرکت";
                d.Click("buttonXFindCP_Click");
                Assert.Equal(2, purchaser.Items.Count);
                Assert.False(d.Get<Control>("progressBarXCompanyPerson").Visible);
                // FindStringExact gives the index of the full name, and setting SelectedIndex is
                // what fills the labels and the requester.
                purchaser.SelectedIndex = purchaser.FindStringExact("شرکت پارس تجارت");
                // ComboBoxSelRows is read at the same index as the combo, so the items and the
                // rows must stay in the same order.
                Assert.Equal(3, d.Get<DataRow[]>("ComboBoxSelRows")[purchaser.SelectedIndex]["iId"]);
                Assert.Equal("تهران، میدان ونک، برج آرین", d.Get<Label>("labelXPurchaserAddress").Text);
                Assert.Equal("0912-3333333", d.Get<Label>("labelXPurchaserMobile").Text);
                Assert.Equal("021-66778899", d.Get<Label>("labelXPurchaserTel").Text);
                Assert.Equal("علی ، رضایی", d.Get<ComboBox>("comboBoxExRequester").Text);
            }
        }

        [Fact]
        public void RefreshListsEveryone()
        {
            using (FormDriver d = new FormDriver())
            {
                ComboBox purchaser = d.Get<ComboBox>("comboBoxExPurchaserName");
                // Find runs first to narrow the list, and then refresh must widen it again to
                // every row of the party table, in both the combo and the row array.
                purchaser.Text = "پارس";
                d.Click("buttonXFindCP_Click");
                d.Click("buttonXRefreshCP_Click");
                int all = System.Convert.ToInt32(FormDriver.Scalar("SELECT COUNT(*) FROM [tblIMS_CompanyPerson]"));
                Assert.Equal(all, purchaser.Items.Count);
                Assert.Equal(all, d.Get<DataRow[]>("ComboBoxSelRows").Length);
            }
        }

        [Fact]
        public void PurchaseSideListsInTheSortedOrderAndPicksTheSeller()
        {
            using (FormDriver d = new FormDriver())
            {
                // The sale-side refresh runs first so that the purchase-side refresh has a filled
                // sale combo to empty.
                d.Click("buttonXRefreshCP_Click");
                d.Form.checkBoxXBuy.Checked = true;
                d.Click("buttonXRefreshCPBuy_Click");
                // ComboBoxSelRows now follows the purchase combo, so the sale combo is emptied.
                Assert.Empty(d.Get<ComboBox>("comboBoxExPurchaserName").Items);
                ComboBox seller = d.Get<ComboBox>("comboBoxExSellerBuy");
                DataRow[] rows = d.Get<DataRow[]>("ComboBoxSelRows");
                // Each seller item is compared with Shown of the row at the same index, which
                // checks the text format and also that the items follow the row order.
                for (int i = 0; i < seller.Items.Count; i++)
                    Assert.Equal(Shown(rows[i]), seller.Items[i]);
                // After narrowing by part of the name, the first match is picked; its details are
                // those of the same party as in the purchaser test.
                seller.Text = "پارس";
                d.Click("buttonXFindCPBuy_Click");
                seller.SelectedIndex = 0;
                Assert.Equal("تهران، میدان ونک، برج آرین", d.Get<Label>("labelXAddressSell").Text);
                Assert.Equal("0912-3333333", d.Get<Label>("labelXSellerMobile").Text);
                Assert.Equal("021-66778899", d.Get<Label>("labelXSellerTel").Text);
                Assert.Equal("علی ، رضایی", d.Get<ComboBox>("comboBoxExRequesterBuy").Text);
            }
        }

        [Fact]
        public void LoadingAPurchaseFindsItsSellerByTheShownName()
        {
            // The old row is removed first so the insert of number 5001 succeeds on every run; the
            // row stores the party only as PurchaserCPID 5.
            FormDriver.Scalar("DELETE FROM [tblSTORE_SellFacture] WHERE [FactureNO] = 5001");
            FormDriver.Scalar("INSERT INTO [tblSTORE_SellFacture] ([FactureNO], [IsPre], [IsDone], [IsDeleted], [Title], [FormDate], [RequesterID], [PurchaserCPID], [TotalPrice]) VALUES (5001, 0, 0, 0, 'فاکتور خرید', '2024-01-01', 1, 5, 0)");
            using (FormDriver d = new FormDriver(buy: true))
            {
                d.Type("textBoxXFactureNO", "5001");
                d.Click("buttonXFactureNOSearch_Click");
                ComboBox seller = d.Get<ComboBox>("comboBoxExSellerBuy");
                Assert.Equal("حسن ، کریمی", seller.Text);
                // The row behind the selected seller has iId 5, the same id the stored invoice
                // holds.
                Assert.Equal(5, d.Get<DataRow[]>("ComboBoxSelRows")[seller.SelectedIndex]["iId"]);
                Assert.Equal("0915-5555555", d.Get<Label>("labelXSellerMobile").Text);
            }
        }

        [Fact]
        public void InvoiceNumberTakesOnlyDigitsAndBackspace()
        {
            using (FormDriver d = new FormDriver())
            {
                TextBox number = d.Get<TextBox>("textBoxXFactureNO");
                // true when the character gets into the box
                System.Func<Keys, char, bool> type = (key, c) =>
                {
                    // keyDown is sent before keyPress, as in a real keystroke, because the press
                    // is judged on what the key-down marked.
                    d.Call("TextBox_keyDown", number, new KeyEventArgs(key));
                    KeyPressEventArgs press = new KeyPressEventArgs(c);
                    d.Call("TextBox_keyPress", number, press);
                    return !press.Handled;
                };
                Assert.True(type(Keys.D7, '7'));
                Assert.True(type(Keys.NumPad3, '3'));
                Assert.True(type(Keys.Back, '\b'));
                Assert.False(type(Keys.A, 'a'));
                // Shift with the 1 key gives '!', which is refused even though the key is a digit
                // key.
                Assert.False(type(Keys.D1 | Keys.Shift, '!'));
                // A digit's mark lets one character in, not the next one that comes without a key.
                type(Keys.D5, '5');
                // This press has no key-down before it, so it arrives after the mark left by the 5
                // was used up.
                KeyPressEventArgs stray = new KeyPressEventArgs('x');
                d.Call("TextBox_keyPress", number, stray);
                Assert.True(stray.Handled);
            }
        }
    }
}
