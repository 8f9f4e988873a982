/*
 * Exercises the invoice form end to end against the database the driver connects to. Each fact
 * opens a FormDriver, fills fields and grids through the form's own controls and handlers, and
 * clicks save or search. It then checks the recorded message-box texts, the control states and the
 * rows read back with Db. FillSale, FillBuy and AddLine bring the form to a savable state: a
 * number, a company picked from the find button's results, and one line followed by the grid's
 * refresh method. Saved rows stay in the database, so each fact keeps to its own invoice numbers
 * and a reused number would hit the duplicate check. One fact checks GenerateSQL's command text
 * directly, without the form.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Threading;
using System.Windows.Forms;
using Norvivex_Developers;
using Xunit;

namespace SynoTia.Tests
{
    // Open, save (new and changed), search; GenerateSQL; the checks IsValuesValid makes.
    public class InvoiceTests
    {
        /// <summary>
        /// Text of the box a successful save shows; facts compare whole message lists against it,
        /// so any extra box during a save fails them.
        /// </summary>
        const string Success = "ثبت با موفقیت انجام شد";

        // Number, purchaser found by name and picked (its linked requester follows), one sale line.
        static void FillSale(FormDriver d, string number, string purchaser = "شرکت نوین صنعت")
        {
            d.Type("textBoxXFactureNO", number);
            d.Get<ComboBox>("comboBoxExPurchaserName").Text = purchaser;
            // The find handler fills the combo with matches for the typed text, and index 0 takes
            // the first; the PurchaserCPID check of 4 later relies on that first match.
            d.Click("buttonXFindCP_Click");
            d.Get<ComboBox>("comboBoxExPurchaserName").SelectedIndex = 0;
            // Count 2, price 1000, discount 100, so the line nets 2 × 1000 − 100 = 1900.
            AddLine(d, "dataGridViewXSell", "ماوس", "2", "1000", "100");
        }

        // A line as the product dialog hands it to the grids (14 cells, strings).
        static void AddLine(FormDriver d, string grid, string name, string count, string price, string discount)
        {
            // Cells in grid order: name, serial, count, price, discount, then the remaining cells
            // filled as the dialog fills them.
            d.Get<DataGridView>(grid).Rows.Add(name, "SN-1", count, price, discount, "", "", "False", "12", "", "3", "False", "", "");
            // A row added straight to the grid bypasses the dialog, so the form's refresh method
            // for that grid is called to bring the sums and amount up to date.
            d.Call(grid == "dataGridViewXSell" ? "RefreshSellGrid" : "RefreshRetGrid");
        }

        /// <summary>
        /// Purchase counterpart of FillSale: the seller combo and its find button take the
        /// purchaser's place, and the line (3 × 500, no discount) still goes into
        /// dataGridViewXSell.
        /// </summary>
        static void FillBuy(FormDriver d, string number)
        {
            d.Type("textBoxXFactureNO", number);
            d.Get<ComboBox>("comboBoxExSellerBuy").Text = "شرکت پارس تجارت";
            d.Click("buttonXFindCPBuy_Click");
            d.Get<ComboBox>("comboBoxExSellerBuy").SelectedIndex = 0;
            AddLine(d, "dataGridViewXSell", "صفحه کلید", "3", "500", "0");
        }

        static object Db(string sql)
        {
            return FormDriver.Scalar(sql);
        }

        // Sessions the server still has once the pool has let its idle connections go: those the
        // form left open (the count takes one session itself).
        static int OpenSessions(int expected)
        {
            int count = 0;
            // Retries up to 30 times, 100 ms apart, until the count equals expected, and returns
            // the last count even if it never matched.
            for (int i = 0; i < 30 && count != expected; i++)
            {
                // Clearing the pools first drops this process's idle pooled connections, so only
                // sessions still held open remain in the count.
                SqlConnection.ClearAllPools();
                Thread.Sleep(100);
                count = Convert.ToInt32(Db("SELECT COUNT(*) FROM information_schema.PROCESSLIST WHERE USER = 'synotia'"));
            }
            return count;
        }

        [Fact]
        public void FormOpensWithTodaysDateAndTheSeller()
        {
            using (FormDriver d = new FormDriver())
            {
                // A fresh form shows today's date and fills the seller side from the database: two
                // phone numbers with the first one shown, the address and a logo image.
                Assert.Equal(DateTime.Today, d.Get<FarsiLibrary.Win.Controls.FADatePicker>("faDatePickerDate").SelectedDateTime.Date);
                Assert.Equal(2, d.Get<ComboBox>("comboBoxExSellerTel").Items.Count);
                Assert.Equal("021-88880000", d.Get<ComboBox>("comboBoxExSellerTel").Text);
                Assert.Contains("ولیعصر", d.Get<Label>("labelXSellerAddress").Text);
                Assert.NotNull(d.Get<PictureBox>("pictureBoxSellerLogo").Image);
            }
        }

        [Fact]
        public void SaveNewSaleWritesHeaderAndLines()
        {
            using (FormDriver d = new FormDriver())
            {
                FillSale(d, "4001");
                // Waits until only the counting session is left; the second call after the save
                // must find the same number, so a connection left open by the save fails the test.
                int sessions = OpenSessions(1);
                d.Click("buttonXSave_Click");
                Assert.Equal(new[] { Success }, d.Messages);
                Assert.Equal(sessions, OpenSessions(sessions));
                // After a successful save the form turns off saving and searching for that invoice
                // and turns on printing.
                Assert.False(d.Get<Button>("buttonXSave").Enabled);
                Assert.False(d.Get<Button>("buttonXFactureNOSearch").Enabled);
                Assert.True(d.Get<Button>("buttonXPrint").Enabled);
            }
            // The header is a normal sale (IsPre 0) with the sale title.
            Assert.Equal("فاکتور فروش", Db("SELECT [Title] FROM [tblSTORE_SellFacture] WHERE [FactureNO] = 4001 AND [IsPre] = 0"));
            Assert.Equal(4, Convert.ToInt32(Db("SELECT [PurchaserCPID] FROM [tblSTORE_SellFacture] WHERE [FactureNO] = 4001")));
            // All three dynamic comments are checked by default and are stored as their IDs, each
            // followed by a comma.
            Assert.Equal("1,2,3,", Db("SELECT [DynamicCommentIDs] FROM [tblSTORE_SellFacture] WHERE [FactureNO] = 4001"));
            // StuffCount holds the line's count, 2, from FillSale.
            Assert.Equal(2, Convert.ToInt32(Db("SELECT [StuffCount] FROM [tblSTORE_SellFacturesDetails] d JOIN [tblSTORE_SellFacture] f ON d.[ParentFactureID] = f.[FormID] WHERE f.[FactureNO] = 4001")));
        }

        [Fact]
        public void PreAndVirtualInvoicesAreKeptApartFromSales()
        {
            using (FormDriver d = new FormDriver())
            {
                FillSale(d, "4002");
                d.Click("buttonXSave_Click");
            }
            foreach (string type in new[] { "checkBoxXPre", "checkBoxXVirtual" })
            {
                using (FormDriver d = new FormDriver())
                {
                    // Ticking the pre or virtual box before filling changes the kind of invoice
                    // saved.
                    d.Get<CheckBox>(type).Checked = true;
                    // A pre-invoice and a virtual invoice may take a sale's number, not each other's.
                    FillSale(d, type == "checkBoxXPre" ? "4002" : "4003");
                    d.Click("buttonXSave_Click");
                    Assert.Equal(new[] { Success }, d.Messages);
                }
            }
            // Both kinds are stored with IsPre 1 and carry their own titles, so the pre-invoice at
            // 4002 sits beside the sale at 4002 (IsPre 0).
            Assert.Equal("پیش فاکتور", Db("SELECT [Title] FROM [tblSTORE_SellFacture] WHERE [FactureNO] = 4002 AND [IsPre] = 1"));
            Assert.Equal("فاکتور صوری", Db("SELECT [Title] FROM [tblSTORE_SellFacture] WHERE [FactureNO] = 4003 AND [IsPre] = 1"));
        }

        [Fact]
        public void SavePurchaseWritesItsNumberToIniFactures()
        {
            // buy: true sets CheckBuyFacture before the form is shown, so it opens in purchase
            // mode.
            using (FormDriver d = new FormDriver(buy: true))
            {
                FillBuy(d, "4010");
                d.Click("buttonXSave_Click");
                Assert.Equal(new[] { Success }, d.Messages);
            }
            Assert.Equal("فاکتور خرید", Db("SELECT [Title] FROM [tblSTORE_SellFacture] WHERE [FactureNO] = 4010"));
            // A purchase also records its number as LastNO of the 'Buy' row in
            // tblSTORE_iniFactures, read back as the string 4010.
            Assert.Equal("4010", Db("SELECT [LastNO] FROM [tblSTORE_iniFactures] WHERE [FactureName] = 'Buy'"));
        }

        [Fact]
        public void SaveRefusesAnEmptyOrUsedNumberOrAPairOutsideTheQuarantine()
        {
            using (FormDriver d = new FormDriver())
            {
                // With nothing filled the save stops at the number check; with only a number it
                // stops at the company-person check; after FillSale it succeeds, so the checks run
                // in that order.
                d.Click("buttonXSave_Click");
                d.Type("textBoxXFactureNO", "4020");
                d.Click("buttonXSave_Click");
                FillSale(d, "4020");
                d.Click("buttonXSave_Click");
                Assert.Equal(new[] { "شماره فاکتور را تصحیح کنید", "فیلد شرکتها-افراد غیر معتبر است", Success }, d.Messages);
            }
            using (FormDriver d = new FormDriver(buy: true))
            {
                // A purchase without a seller fails the same company-person check.
                d.Type("textBoxXFactureNO", "4022");
                d.Click("buttonXSave_Click");
                Assert.Equal(new[] { "فیلد شرکتها-افراد غیر معتبر است" }, d.Messages);
            }
            using (FormDriver d = new FormDriver())
            {
                FillSale(d, "4020");
                // 4020 was saved in the first block, so this save gets the duplicate-number
                // message.
                d.Click("buttonXSave_Click");
                // فروشگاه ستاره is allowed only for requester 2 (مریم احمدی), not requester 1.
                FillSale(d, "4021", "فروشگاه ستاره");
                // Index 0 is requester 1, for whom this company is outside the quarantine, so the
                // save is refused; the count below shows no 4021 row was written.
                d.Get<ComboBox>("comboBoxExRequester").SelectedIndex = 0;
                d.Click("buttonXSave_Click");
                Assert.Equal(new[] { "یک فاکتور با این شماره موجود است", "شرکت - فرد در قرنطینۀ درخواستگر نیست" }, d.Messages);
            }
            Assert.Equal(0, Convert.ToInt32(Db("SELECT COUNT(*) FROM [tblSTORE_SellFacture] WHERE [FactureNO] = 4021")));
        }

        [Fact]
        public void SearchLoadsTheInvoiceOrSaysNothingWasFound()
        {
            using (FormDriver d = new FormDriver())
            {
                // The purchaser found by this name brings its own linked requester, which is read
                // back after the load.
                FillSale(d, "4030", "حسن");
                // One return line of 1 × 1000 with no discount, so the amount becomes 1900 − 1000
                // = 900.
                AddLine(d, "dataGridViewXReturn", "ماوس", "1", "1000", "0");
                d.Type("textBoxXDiscount", "50");
                d.Type("textBoxXDiscountComment", "مشتری قدیمی");
                // The comment is typed with Arabic yeh (U+064A) in place of the Persian letter;
                // the load below expects the Persian letter, so the text is normalised on its way
                // through save or load.
                d.Type("textBoxXComments", "تحویل فوری".Replace('ی', '\u064A'));
                // Unchecking item 1 leaves two of the three dynamic comments checked, the count
                // the load must restore.
                d.Get<CheckedListBox>("checkedListBoxDynamicComments").SetItemChecked(1, false);
                d.Click("buttonXSave_Click");
            }
            using (FormDriver d = new FormDriver())
            {
                d.Type("textBoxXFactureNO", "4031");
                d.Click("buttonXFactureNOSearch_Click");
                Assert.Equal(new[] { "هیچ موردی یافت نشد" }, d.Messages);
                d.Type("textBoxXFactureNO", "4030");
                d.Click("buttonXFactureNOSearch_Click");
                // Loading a saved invoice shows no box, so the list still holds only the not-found
                // message.
                Assert.Single(d.Messages);
                Assert.Equal("حسن ، کریمی", d.Get<ComboBox>("comboBoxExPurchaserName").Text);
                Assert.Equal("علی ، رضایی", d.Get<ComboBox>("comboBoxExRequester").Text);
                Assert.Single(d.Get<DataGridView>("dataGridViewXSell").Rows);
                Assert.Single(d.Get<DataGridView>("dataGridViewXReturn").Rows);
                Assert.Equal("50", d.Get<TextBox>("textBoxXDiscount").Text);
                Assert.Equal("مشتری قدیمی", d.Get<TextBox>("textBoxXDiscountComment").Text);
                Assert.Equal("تحویل فوری", d.Get<TextBox>("textBoxXComments").Text);
                Assert.Equal(2, d.Get<CheckedListBox>("checkedListBoxDynamicComments").CheckedItems.Count);
                Assert.Equal("900", d.Get<TextBox>("textBoxXAmount").Text);
                // The total must match the stored TotalPrice as formatted by decimal ToString.
                Assert.Equal(Convert.ToDecimal(Db("SELECT [TotalPrice] FROM [tblSTORE_SellFacture] WHERE [FactureNO] = 4030")).ToString(), d.Get<TextBox>("textBoxXTotal").Text);
                Assert.True(d.Get<Button>("buttonXDelete").Enabled);
            }
        }

        [Fact]
        public void ChangingALoadedInvoiceUpdatesItsHeaderAndReplacesItsLines()
        {
            using (FormDriver d = new FormDriver())
            {
                // شرکت نوین صنعت is allowed for both requesters; the second one is kept.
                FillSale(d, "4040");
                // Index 1 is requester 2; the database check after the edit confirms it was kept.
                d.Get<ComboBox>("comboBoxExRequester").SelectedIndex = 1;
                d.Click("buttonXSave_Click");
            }
            using (FormDriver d = new FormDriver())
            {
                d.Type("textBoxXFactureNO", "4040");
                d.Click("buttonXFactureNOSearch_Click");
                // The old line is cleared and two new ones are added; a detail count of 2
                // afterwards means the save replaced the stored lines rather than appending to
                // them.
                d.Get<DataGridView>("dataGridViewXSell").Rows.Clear();
                AddLine(d, "dataGridViewXSell", "مانیتور ۲۴ اینچ", "1", "9000", "0");
                AddLine(d, "dataGridViewXSell", "ماوس", "1", "1000", "0");
                d.Type("textBoxXDiscountComment", "اصلاح شده");
                // Saving over a loaded invoice first asks for confirmation; answering Yes lets it
                // go through, so the question comes before the success text.
                d.Reply = DialogResult.Yes;
                d.Click("buttonXSave_Click");
                Assert.Equal(new[] { "آیا مایل به اصلاح فاکتور هستید؟", Success }, d.Messages);
            }
            // One header row means the save updated the existing invoice rather than inserting a
            // second.
            Assert.Equal(1, Convert.ToInt32(Db("SELECT COUNT(*) FROM [tblSTORE_SellFacture] WHERE [FactureNO] = 4040")));
            Assert.Equal("اصلاح شده", Db("SELECT [DiscountComment] FROM [tblSTORE_SellFacture] WHERE [FactureNO] = 4040"));
            Assert.Equal(2, Convert.ToInt32(Db("SELECT [RequesterID] FROM [tblSTORE_SellFacture] WHERE [FactureNO] = 4040")));
            Assert.Equal(2, Convert.ToInt32(Db("SELECT COUNT(*) FROM [tblSTORE_SellFacturesDetails] d JOIN [tblSTORE_SellFacture] f ON d.[ParentFactureID] = f.[FormID] WHERE f.[FactureNO] = 4040")));
        }

        [Fact]
        public void ChangingALoadedPurchaseKeepsItsRequesterAndSavesItsSeller()
        {
            using (FormDriver d = new FormDriver(buy: true))
            {
                FillBuy(d, "4050");
                // Requester index 0 (ID 1) is saved with the purchase.
                d.Get<ComboBox>("comboBoxExRequesterBuy").SelectedIndex = 0;
                d.Click("buttonXSave_Click");
            }
            using (FormDriver d = new FormDriver(buy: true))
            {
                d.Type("textBoxXFactureNO", "4050");
                d.Click("buttonXFactureNOSearch_Click");
                // After loading, the seller is changed to another company through the purchase
                // find button.
                d.Get<ComboBox>("comboBoxExSellerBuy").Text = "شرکت نوین صنعت";
                d.Click("buttonXFindCPBuy_Click");
                d.Get<ComboBox>("comboBoxExSellerBuy").SelectedIndex = 0;
                d.Reply = DialogResult.Yes;
                d.Click("buttonXSave_Click");
                Assert.Contains(Success, d.Messages);
            }
            // The requester ID and its stored name survive the edit, while the new seller is
            // written to PurchaserCPID: 4, as for the same company in the sale test.
            Assert.Equal(1, Convert.ToInt32(Db("SELECT [RequesterID] FROM [tblSTORE_SellFacture] WHERE [FactureNO] = 4050")));
            Assert.Equal("علی ، رضایی", Db("SELECT [RequesterName] FROM [tblSTORE_SellFacture] WHERE [FactureNO] = 4050"));
            Assert.Equal(4, Convert.ToInt32(Db("SELECT [PurchaserCPID] FROM [tblSTORE_SellFacture] WHERE [FactureNO] = 4050")));
        }

        [Fact]
        public void LinesStayWithTheirInvoiceWhenAnotherUserSavesAtTheSameTime()
        {
            // Runs once as a sale (4060) and once as a purchase (4061).
            foreach (bool buy in new[] { false, true })
            {
                string number = buy ? "4061" : "4060";
                using (SqlConnection other = new SqlConnection(FormDriver.Con))
                using (FormDriver d = new FormDriver(buy))
                {
                    // The other user's locking read holds the form's header insert, its FormID
                    // already given, until the other user has saved an invoice of their own.
                    other.Open();
                    SqlTransaction transaction = other.BeginTransaction(IsolationLevel.RepeatableRead);
                    new SqlCommand("SELECT [FormID] FROM [tblSTORE_SellFacture] FOR UPDATE", other, transaction).ExecuteNonQuery();
                    Thread otherUser = new Thread(() =>
                    {
                        // The other user polls up to 100 times, 100 ms apart, until the form's
                        // header INSERT shows in the process list; it then inserts header 4069 on
                        // its own transaction and commits, which releases the form.
                        for (int i = 0; i < 100 && Convert.ToInt32(Db("SELECT COUNT(*) FROM information_schema.PROCESSLIST WHERE INFO LIKE 'INSERT INTO [tblSTORE_SellFacture] (%'")) == 0; i++)
                            Thread.Sleep(100);
                        new SqlCommand("INSERT INTO [tblSTORE_SellFacture] ([FactureNO], [IsPre], [Title]) VALUES (4069, 0, 'other')", other, transaction).ExecuteNonQuery();
                        transaction.Commit();
                    });
                    otherUser.Start();
                    if (buy)
                        FillBuy(d, number);
                    else
                        FillSale(d, number);
                    d.Click("buttonXSave_Click");
                    // Join ensures the other user has committed before the checks and before its
                    // connection is disposed.
                    otherUser.Join();
                    Assert.Equal(new[] { Success }, d.Messages);
                }
                // Exactly one line joined to this number means the form's line went to its own
                // header, not to the header the other user inserted meanwhile.
                Assert.Equal(1, Convert.ToInt32(Db("SELECT COUNT(*) FROM [tblSTORE_SellFacturesDetails] d JOIN [tblSTORE_SellFacture] f ON d.[ParentFactureID] = f.[FormID] WHERE f.[FactureNO] = " + number)));
            }
        }

        [Fact]
        public void GenerateSqlInsertsAllButTheIdentityAndUpdatesByKey()
        {
            // A fresh row with only ParentFactureID and StuffName set; the other columns are left
            // unset.
            NorvivexCoDataSet.tblSTORE_SellFacturesDetailsRow row = (NorvivexCoDataSet.tblSTORE_SellFacturesDetailsRow)new NorvivexCoDataSet().tblSTORE_SellFacturesDetails.NewRow();
            row.ParentFactureID = 7;
            row.StuffName = "ماوس";
            SqlCommand insert = GenerateSQL.CreateInsertCommand(row);
            // The insert lists columns in table order, leaves out the ID identity column, and
            // takes one parameter per listed column, 16 in all; unset columns are sent as DBNull.
            Assert.StartsWith("INSERT INTO [tblSTORE_SellFacturesDetails] ([ParentFactureID], [HasSerial], ", insert.CommandText);
            Assert.DoesNotContain("[ID]", insert.CommandText);
            Assert.Equal(16, insert.Parameters.Count);
            Assert.Equal("ماوس", insert.Parameters["@StuffName"].Value);
            Assert.Equal(DBNull.Value, insert.Parameters["@StuffCount"].Value);

            SqlCommand update = GenerateSQL.CreateUpdateCommand(row);
            Assert.StartsWith("UPDATE [tblSTORE_SellFacturesDetails] SET [ParentFactureID] = @ParentFactureID, ", update.CommandText);
            Assert.EndsWith(" WHERE [ID] = @ID", update.CommandText);
            // The update sets the same 16 columns and adds @ID for the WHERE clause, making 17
            // parameters.
            Assert.Equal(17, update.Parameters.Count);
        }
    }
}
