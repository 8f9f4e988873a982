/*
 * Opens and saves a sell or buy facture. The constructor checks the user's password before
 * building any controls. Load and Shown fill the lookup tables and both requester combo boxes, and
 * the save button validates the form and then writes everything inside one transaction. Load must
 * run before Shown and before any selection handler, because it builds myForeignDataset. The
 * "Quarantine" table in that dataset is indexed by combo position in both requester combos, in the
 * purchaser handler and in IsValuesValid. A save runs IsValuesValid, then SaveFacture with
 * "rowUpdate" for a loaded facture or "rowInsert" for a new one, and for a new facture also
 * SaveINITable.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using System.Data;
using System.Windows.Forms;
using System.Globalization;
using DevComponents.DotNetBar;

namespace SynoTia
{
    public partial class FormSellFacture : DevComponents.DotNetBar.Office2007Form
    {
        decimal initialFactureNO = 1;
        public string headerCheckboxes = "Sell";
        /// <summary>
        /// con is assigned before the password check because validateuserPassword needs it. If the
        /// check fails, InitializeComponent is never called: the error box is shown and Close is
        /// called from inside the constructor, so no control on this form exists.
        /// </summary>
        public FormSellFacture(string connName, int User, string Pass)
        {
            con = connName;
            if (FaktorForoshClass.validateuserPassword(con,User,Pass))
                {
                    InitializeComponent();
                }
            else
            {
                MessageBox.Show("UserName or Password Is Incorrect", "Invalid user Or Pass", MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.Close();
            }
        }

        /// <summary>
        /// Fills the store lookup tables and three in-memory tables used later by index. It also
        /// fills comboBoxExRequesterBuy, whose item i is built from Quarantine row i; IsValuesValid
        /// relies on that match.
        /// </summary>
        private void FormSellFacture_Load(object sender, EventArgs e)
        {
            // The Buy box is checked when CheckBuyFacture is set, otherwise the Sell box.
            // IsValuesValid later picks its whole set of rules from these boxes.
            if (CheckBuyFacture)
                checkBoxXBuy.Checked = true;
            else
                checkBoxXSell.Checked = true;
            // shamsi datepicker
            FarsiLibrary.Win.Controls.FAMonthView fAMonthView1 = new FarsiLibrary.Win.Controls.FAMonthView();
            fAMonthView1.DefaultCalendar = fAMonthView1.PersianCalendar;
            fAMonthView1.DefaultCulture = fAMonthView1.PersianCulture;
            this.tblSTORE_DynamicNameLogoDetailsTableAdapter.Fill(this.NorvivexCoDataSet.tblSTORE_DynamicNameLogoDetails);
            this.tblSTORE_DynamicCommentsTableAdapter.Fill(this.NorvivexCoDataSet.tblSTORE_DynamicComments);
            this.tblSTORE_DynamicNameLogoTableAdapter.Fill(this.NorvivexCoDataSet.tblSTORE_DynamicNameLogo);
            this.tblSTORE_DynamicCommentsTableAdapter.Fill(this.NorvivexCoDataSet.tblSTORE_DynamicComments);
            faDatePickerDate.SelectedDateTime = DateTime.Now;
            // The two grids' row collections are kept in fields so other members can reach them
            // without going through the grids.
            SellRows = this.dataGridViewXSell.Rows;
            RetRows = this.dataGridViewXReturn.Rows;
            // The product input form gets the same connection name that was given to the
            // constructor.
            myFormInput = new NorvivexProductSelect.frm.FormInput(con);

            this.WindowState = FormWindowState.Normal;
            myForeignDataset = new DataSet();
            DataTable dotblIMS_Quarantine = new DataTable("Quarantine");
            // Only company-person rows whose iId appears as iPId somewhere in tblIMS_Quarantine,
            // ordered by name; these are the requesters. Each row appears once, however many
            // quarantine rows point to it.
            SqlDataAdapter myDataAdapter = new SqlDataAdapter(
                @"SELECT * FROM [tblIMS_CompanyPerson] 
            WHERE [iId] IN (
                SELECT DISTINCT [iPId] FROM [tblIMS_Quarantine]
            ) 
            ORDER BY [chName];", con);
            myDataAdapter.Fill(dotblIMS_Quarantine);
            myForeignDataset.Tables.Add(dotblIMS_Quarantine);

            // Every company-person row, ordered by name, kept as the "CompanyPerson" table of
            // myForeignDataset.
            DataTable dotblIMS_CompanyPerson = new DataTable("CompanyPerson");
            SqlDataAdapter myDataAdapter2 = new SqlDataAdapter(
                @"SELECT * FROM [tblIMS_CompanyPerson] 
            ORDER BY [chName]", con);
            myDataAdapter2.Fill(dotblIMS_CompanyPerson);
            myForeignDataset.Tables.Add(dotblIMS_CompanyPerson);
            DataTable dotblIMS_GroupComponentProduct = new DataTable("GroupComponentProduct");
            SqlDataAdapter myDataAdapter3 = new SqlDataAdapter(@"SELECT * FROM [tblIMS_GroupComponentProduct]", con);
            myDataAdapter3.Fill(dotblIMS_GroupComponentProduct);
            myForeignDataset.Tables.Add(dotblIMS_GroupComponentProduct);
            Application.DoEvents();
            NorvivexShowVerion.Version V = new NorvivexShowVerion.Version();
            strVersion = V.VersionCaption("SynoTia");
            // Each requester item is column 2, followed by " ، " and column 3 when column 3 is not
            // empty. Rows are added in table order, so the combo index equals the Quarantine row
            // index.
            foreach (DataRow dr in myForeignDataset.Tables["Quarantine"].Rows)
            {
                if (dr.ItemArray[3].ToString() != "")
                    this.comboBoxExRequesterBuy.Items.Add(dr.ItemArray[2].ToString() + " ، " + dr.ItemArray[3].ToString());
                else
                    this.comboBoxExRequesterBuy.Items.Add(dr.ItemArray[2].ToString());
            }
            // Selects the second requester. This needs at least two Quarantine rows; with fewer,
            // setting the index throws ArgumentOutOfRangeException.
            comboBoxExRequesterBuy.SelectedIndex = 1;
        }

        /// <summary>
        /// Repeats Load's requester fill for comboBoxExRequester, so its indexes also match
        /// Quarantine rows. It then lists every dynamic comment already checked and puts focus in
        /// the facture number box.
        /// </summary>
        private void FormSellFacture_Shown(object sender, EventArgs e)
        {
            Application.DoEvents();

            foreach (DataRow dr in myForeignDataset.Tables["Quarantine"].Rows)
            {
                if (dr.ItemArray[3].ToString() != "")
                    this.comboBoxExRequester.Items.Add(dr.ItemArray[2].ToString() + " ، " + dr.ItemArray[3].ToString());
                else
                    this.comboBoxExRequester.Items.Add(dr.ItemArray[2].ToString());
            }
            foreach (NorvivexCoDataSet.tblSTORE_DynamicCommentsRow dr in NorvivexCoDataSet.tblSTORE_DynamicComments.Rows)
            {
                this.checkedListBoxDynamicComments.Items.Add(dr.Comment, true);
            }
            // Mono paints the last item added to a shown list before its check is set.
            this.checkedListBoxDynamicComments.Invalidate();
            // Same rule as in Load: the combo needs at least two items or this throws.
            comboBoxExRequester.SelectedIndex = 1;
            textBoxXFactureNO.Select();
        }
        /// <summary>
        /// Shows the chosen purchaser's details from columns 22, 18 and 8 of the ComboBoxSelRows
        /// row at the combo's index, so that list must stay in step with the combo items. It then
        /// queries the requesters linked to this purchaser (rows whose iId is an iPId paired with
        /// the purchaser as iCPId) and moves comboBoxExRequester to the first of them. For example,
        /// if that first requester has iId 7 and Quarantine row 4 has iId 7, the requester combo
        /// jumps to index 4. While FillingForm is true the requester combo is not touched.
        /// </summary>
        private void comboBoxExPurchaserName_SelectedIndexChanged(object sender, EventArgs e)
        {
            DataRow drPurchaser = ComboBoxSelRows[comboBoxExPurchaserName.SelectedIndex];
            labelXPurchaserAddress.Text = drPurchaser.ItemArray[22].ToString();
            labelXPurchaserMobile.Text = drPurchaser.ItemArray[18].ToString();
            labelXPurchaserTel.Text = drPurchaser.ItemArray[8].ToString();
            DataTable purchaserRequester = new DataTable();
            SqlDataAdapter SqlDataAdapterPurchaserRequester = new SqlDataAdapter(
            @"SELECT * FROM [tblIMS_CompanyPerson] 
            WHERE [iId] IN (
                SELECT DISTINCT [iPId] FROM [tblIMS_Quarantine] WHERE [iCPId] = @iCPId);", con);
            SqlDataAdapterPurchaserRequester.SelectCommand.Parameters.AddWithValue("@iCPId", drPurchaser["iId"]);
            SqlDataAdapterPurchaserRequester.Fill(purchaserRequester);
            // The loop does not stop at a match, so if several Quarantine rows carry the same iId
            // the last one wins.
            if (purchaserRequester.Rows.Count > 0 && !FillingForm)
                for (int counter = 0; counter < myForeignDataset.Tables["Quarantine"].Rows.Count; counter++)
                    if ((int)myForeignDataset.Tables["Quarantine"].Rows[counter]["iId"] == (int)purchaserRequester.Rows[0]["iId"])
                        comboBoxExRequester.SelectedIndex = counter;
        }

        private void comboBoxExRequester_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Records the typed facture number as LastNO in the tblSTORE_iniFactures row whose
        /// FactureName is 'Buy', and does so only while the Buy box is checked. The row is inserted
        /// with an empty SellerName the first time and updated afterwards. It uses its own
        /// connection, not the caller's transaction, so a later Rollback in buttonXSave_Click does
        /// not undo this write. If the command throws, the finally block still closes the
        /// connection and the exception reaches the caller's catch.
        /// </summary>
        private void SaveINITable()
        {
            if (checkBoxXBuy.Checked)
            {
                DataTable dtIniFactures = new DataTable("tblSTORE_iniFactures");
                SqlDataAdapter myDataAdapter = new SqlDataAdapter("SELECT * FROM [tblSTORE_iniFactures] WHERE [FactureName] = 'Buy'", con);
                myDataAdapter.Fill(dtIniFactures);
                SqlConnection myConnection = new SqlConnection(con);
                SqlCommand myCommand = new SqlCommand();
                myCommand.CommandType = CommandType.Text;
                if (dtIniFactures.Rows.Count == 0)
                    myCommand.CommandText = "INSERT INTO [dbo].[tblSTORE_iniFactures] ([FactureName], [SellerName], [LastNO]) VALUES ('Buy', '', @LastNO)";
                else
                    myCommand.CommandText = "UPDATE [dbo].[tblSTORE_iniFactures] SET [LastNO] = @LastNO WHERE [FactureName] = 'Buy'";
                // The number is passed as the text box string, so SQL Server converts it to the
                // LastNO column type; text it cannot convert makes the command throw.
                myCommand.Parameters.AddWithValue("@LastNO", textBoxXFactureNO.Text);
                myCommand.Connection = myConnection;
                myConnection.Open();
                try
                {
                    myCommand.ExecuteNonQuery();
                }
                finally
                {
                    myConnection.Close();
                }
            }
        }

        /// <summary>
        /// Stops at the first failed check in IsValuesValid. Otherwise it opens a connection from
        /// the application settings' connection string (not con), starts a transaction and runs
        /// every command below on one command object bound to it. A loaded facture is rewritten
        /// only after the user answers Yes. A new one is inserted, its number is recorded, and the
        /// buttons switch so the same facture cannot be saved twice.
        /// </summary>
        private void buttonXSave_Click(object sender, EventArgs e)
        {

            if (!IsValuesValid())
                return;
            SqlConnection myApConnection = new SqlConnection(SynoTia.Properties.Settings.Default.NorvivexCoConnectionString);
            myApConnection.Open();
            SqlTransaction myTransaction = myApConnection.BeginTransaction();
            SqlCommand myCommand = myApConnection.CreateCommand();
            myCommand.Transaction = myTransaction;
            // The foreign key from details to header is switched off inside the transaction so
            // that SaveFacture can write rows in any order. Every path below switches it back on
            // before Commit or Rollback; a new exit path must do the same.
            myCommand.CommandText = "ALTER TABLE [tblSTORE_SellFacturesDetails] NOCHECK CONSTRAINT FK_tblSTORE_SellFacturesDetails_tblSTORE_SellFacture;";
            myCommand.ExecuteNonQuery();
            // IsFactureLoaded selects between editing a stored facture and inserting a new one;
            // the choice also decides the argument passed to SaveFacture.
            if (IsFactureLoaded)
            {
                DialogResult result = MessageBox.Show("آیا مایل به اصلاح فاکتور هستید؟", "", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, MessageBoxOptions.RightAlign);
                // flagIsDoneBuy is set only on a Yes answer, before the save is attempted, so it
                // stays set even if SaveFacture then throws.
                if (System.Windows.Forms.DialogResult.Yes == result)
                    flagIsDoneBuy = true;
                if (result == DialogResult.Yes)
                {
                    try
                    {
                        SaveFacture("rowUpdate", myCommand);
                        myCommand.CommandText = "ALTER TABLE [tblSTORE_SellFacturesDetails] CHECK CONSTRAINT FK_tblSTORE_SellFacturesDetails_tblSTORE_SellFacture;";
                        myCommand.ExecuteNonQuery();
                        myTransaction.Commit();
                        MessageBox.Show("ثبت با موفقیت انجام شد", "Success", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.RightAlign);
                    }
                    catch (Exception ee)
                    {
                        myCommand.CommandText = "ALTER TABLE [tblSTORE_SellFacturesDetails] CHECK CONSTRAINT FK_tblSTORE_SellFacturesDetails_tblSTORE_SellFacture;";
                        myCommand.ExecuteNonQuery();
                        // The exception message is appended to the failure text so the user sees
                        // why the save was rolled back.
                        myTransaction.Rollback();
                        MessageBox.Show("ثبت انجام نشد\n" + ee.Message, "Rollback", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, MessageBoxOptions.RightAlign);

                    }
                }
                else
                {
                    // On No nothing has been written by SaveFacture; the transaction is ended and
                    // the user is asked to change the facture number.
                    myTransaction.Rollback();
                    MessageBox.Show("لطفا شمارۀ فاکتور را تغییر دهید");
                }
            }
            else
            {
                try
                {
                    SaveFacture("rowInsert", myCommand);

                    // Runs after SaveFacture, so a SaveFacture failure skips it; a failure inside
                    // it sends control to the catch below.
                    SaveINITable();

                    myCommand.CommandText = "ALTER TABLE [tblSTORE_SellFacturesDetails] CHECK CONSTRAINT FK_tblSTORE_SellFacturesDetails_tblSTORE_SellFacture;";
                    myCommand.ExecuteNonQuery();
                    myTransaction.Commit();
                    // After a successful insert, searching and saving are turned off and printing
                    // on, which keeps the same new facture from being inserted a second time.
                    buttonXFactureNOSearch.Enabled = false;
                    MessageBox.Show("ثبت با موفقیت انجام شد", "Success", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.RightAlign);
                    buttonXSave.Enabled = false;
                    buttonXPrint.Enabled = true;
                    IsFactureExist(false);
                }
                catch (Exception ee)
                {
                    myCommand.CommandText = "ALTER TABLE [tblSTORE_SellFacturesDetails] CHECK CONSTRAINT FK_tblSTORE_SellFacturesDetails_tblSTORE_SellFacture;";
                    myCommand.ExecuteNonQuery();
                    myTransaction.Rollback();
                    MessageBox.Show("ثبت انجام نشد\n" + ee.Message, "Rollback", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, MessageBoxOptions.RightAlign);
                }
            }
            // Reached on every path that does not throw, whether the transaction was committed or
            // rolled back.
            myApConnection.Close();
        }
        /// <summary>
        /// Returns false after showing a message at the first failed rule, true otherwise. A new
        /// facture needs a chosen company-person that is paired with the chosen requester in
        /// tblIMS_Quarantine, plus an unused number. A loaded facture only needs its number to be
        /// free of other forms' factures. When no type box is checked, neither branch runs and the
        /// method returns true.
        /// </summary>
        private bool IsValuesValid()
        {
            SqlConnection myApConnection = new SqlConnection(con);
            myApConnection.Open();
            SqlCommand myCommand = myApConnection.CreateCommand();
            myCommand.CommandText = "ALTER TABLE [tblSTORE_SellFacturesDetails] NOCHECK CONSTRAINT FK_tblSTORE_SellFacturesDetails_tblSTORE_SellFacture;";
            myCommand.ExecuteNonQuery();
            // With no transaction here the switch would outlast this check, so it is switched
            // back on before the connection is closed.
            myCommand.CommandText = "ALTER TABLE [tblSTORE_SellFacturesDetails] CHECK CONSTRAINT FK_tblSTORE_SellFacturesDetails_tblSTORE_SellFacture;";
            myCommand.ExecuteNonQuery();
            myApConnection.Close();

            if (textBoxXFactureNO.Text == "")
            {
                MessageBox.Show("شماره فاکتور را تصحیح کنید");
                return false;
            }

            if (checkBoxXBuy.Checked)
            {
                if (!IsFactureLoaded)
                {
                    // Checked before the combo's index is read below: -1 means nothing was picked.
                    if (comboBoxExSellerBuy.Text == "" || comboBoxExSellerBuy.SelectedIndex < 0)
                    {
                        MessageBox.Show(@"فیلد شرکتها-افراد غیر معتبر است");
                        return false;
                    }
                    // Reads the requester's iId through the combo-to-row match set up in Load; a
                    // negative SelectedIndex would throw here.
                    int iid = (int)myForeignDataset.Tables["Quarantine"].Rows[comboBoxExRequesterBuy.SelectedIndex]["iId"];
                    DataTable dt = new DataTable();
                    SqlDataAdapter myDataAdapter = new SqlDataAdapter(
                        @"SELECT * FROM [tblIMS_CompanyPerson] WHERE ([iId] IN ( SELECT [iCPId] FROM [tblIMS_Quarantine] WHERE iPId = @iPId) AND iId = @iId);", con);
                    myDataAdapter.SelectCommand.Parameters.AddWithValue("@iPId", iid);
                    myDataAdapter.SelectCommand.Parameters.AddWithValue("@iId", ComboBoxSelRows[comboBoxExSellerBuy.SelectedIndex]["iId"]);
                    myDataAdapter.Fill(dt);
                    // The query can return at most the one company-person row with the chosen iId,
                    // and only when a quarantine row pairs it with the requester. For example,
                    // requester 5 and seller 12 pass only if a quarantine row has iPId 5 and iCPId
                    // 12.
                    if (dt.Rows.Count != 1)
                    {
                        MessageBox.Show(@"شرکت - فرد در قرنطینۀ درخواستگر نیست");
                        return false;
                    }
                    if (comboBoxExRequesterBuy.Text == "")
                    {
                        MessageBox.Show(@"فیلد درخواستگر غیر معتبر است");
                        return false;
                    }
                    if (!checkBoxXBuy.Checked && !checkBoxXPre.Checked && !checkBoxXSell.Checked && !checkBoxXVirtual.Checked)
                    {
                        MessageBox.Show("لطفا یک نوع فاکتور را انتخاب کنید");
                        return false;
                    }
                    if (textBoxXFactureNO.Text != "")
                    {
                        NorvivexCoDataSet.tblSTORE_BuyFactureDataTable dataTableBuyFacture = new NorvivexCoDataSet.tblSTORE_BuyFactureDataTable();
                        SqlDataAdapter SqldataAdapterBuyFacture = new SqlDataAdapter(@"SELECT * FROM [tblSTORE_SellFacture] WHERE ([FactureNO] = @FactureNO AND [IsPre] = 0)", con);
                        SqldataAdapterBuyFacture.SelectCommand.Parameters.AddWithValue("@FactureNO", textBoxXFactureNO.Text);
                        SqldataAdapterBuyFacture.Fill(dataTableBuyFacture);
                        if (dataTableBuyFacture.Rows.Count > 0)
                        {
                            MessageBox.Show("یک فاکتور با این شماره موجود است", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.RightAlign);
                            return false;
                        }
                    }
                }
                // FormID is read as decimal, so the column must come back as decimal or the cast
                // throws InvalidCastException. A row whose FormID equals thisFormID is the facture
                // being edited, so it may keep its own number.
                if (IsFactureLoaded)
                {
                    NorvivexCoDataSet.tblSTORE_BuyFactureDataTable dataTableBuyFacture = new NorvivexCoDataSet.tblSTORE_BuyFactureDataTable();
                    SqlDataAdapter SqldataAdapterBuyFacture = new SqlDataAdapter(@"SELECT * FROM [tblSTORE_BuyFacture] WHERE ([FactureNO] = @FactureNO AND [IsPre] = 0)", con);
                    SqldataAdapterBuyFacture.SelectCommand.Parameters.AddWithValue("@FactureNO", textBoxXFactureNO.Text);
                    SqldataAdapterBuyFacture.Fill(dataTableBuyFacture);
                    if (dataTableBuyFacture.Rows.Count > 0)
                        foreach (DataRow dr in dataTableBuyFacture.Rows)
                            if ((decimal)dr["FormID"] != thisFormID)
                            {
                                MessageBox.Show("فاکتور دیگری با این شماره ثبت شده است", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.RightAlign);
                                return false;
                            }
                }
                // Buy factures return here, so the seller-name check at the end applies only to
                // sell, pre and virtual factures.
                return true;
            }
            else if (checkBoxXPre.Checked || checkBoxXSell.Checked || checkBoxXVirtual.Checked)
            {
                if (!IsFactureLoaded)
                {
                    // Checked before the combo's index is read below: -1 means nothing was picked.
                    if (comboBoxExPurchaserName.Text == "" || comboBoxExPurchaserName.SelectedIndex < 0)
                    {
                        MessageBox.Show(@"فیلد شرکتها-افراد غیر معتبر است");
                        return false;
                    }
                    // Same combo-to-row match as in the buy branch, here through
                    // comboBoxExRequester filled in Shown.
                    int iid = (int)myForeignDataset.Tables["Quarantine"].Rows[comboBoxExRequester.SelectedIndex]["iId"];
                    DataTable dt = new DataTable();
                    SqlDataAdapter myDataAdapter = new SqlDataAdapter(
                        @"SELECT * FROM [tblIMS_CompanyPerson] 
            WHERE ([iId] IN (
                SELECT [iCPId] FROM [tblIMS_Quarantine] WHERE iPId = @iPId) AND iId = @iId);", con);
                    myDataAdapter.SelectCommand.Parameters.AddWithValue("@iPId", iid);
                    myDataAdapter.SelectCommand.Parameters.AddWithValue("@iId", ComboBoxSelRows[comboBoxExPurchaserName.SelectedIndex]["iId"]);
                    myDataAdapter.Fill(dt);
                    if (dt.Rows.Count != 1)
                    {
                        MessageBox.Show(@"شرکت - فرد در قرنطینۀ درخواستگر نیست");
                        return false;
                    }

                    if (comboBoxExRequester.Text == "")
                    {
                        MessageBox.Show(@"فیلد درخواستگر غیر معتبر است");
                        return false;
                    }
                    if (textBoxXFactureNO.Text != "")
                    {
                        NorvivexCoDataSet.tblSTORE_SellFactureDataTable dataTableSellFacture = new NorvivexCoDataSet.tblSTORE_SellFactureDataTable();
                        SqlDataAdapter SqldataAdapterSellFacture = new SqlDataAdapter(@"SELECT * FROM [tblSTORE_SellFacture] WHERE ([FactureNO] = @FactureNO AND [IsPre] = @IsPre)", con);
                        SqldataAdapterSellFacture.SelectCommand.Parameters.AddWithValue("@FactureNO", textBoxXFactureNO.Text);
                        // IsPre is 0 for a sell facture and 1 when only Pre or Virtual is checked.
                        // A number therefore has to be unique within the sell factures, or within
                        // the pre and virtual ones together. For example, number 40 may exist once
                        // with IsPre 0 and once with IsPre 1.
                        SqldataAdapterSellFacture.SelectCommand.Parameters.AddWithValue("@IsPre", Convert.ToInt32(!checkBoxXSell.Checked));
                        SqldataAdapterSellFacture.Fill(dataTableSellFacture);
                        if (dataTableSellFacture.Rows.Count > 0)
                        {
                            MessageBox.Show("یک فاکتور با این شماره موجود است", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.RightAlign);
                            return false;
                        }
                    }
                }
                // Uses the same IsPre grouping as the new-facture check, but accepts rows whose
                // FormID equals thisFormID.
                if (IsFactureLoaded)
                {
                    NorvivexCoDataSet.tblSTORE_SellFactureDataTable dataTableSellFacture = new NorvivexCoDataSet.tblSTORE_SellFactureDataTable();
                    SqlDataAdapter SqldataAdapterSellFacture = new SqlDataAdapter(@"SELECT * FROM [tblSTORE_SellFacture] WHERE ([FactureNO] = @FactureNO AND [IsPre] = @IsPre)", con);
                    SqldataAdapterSellFacture.SelectCommand.Parameters.AddWithValue("@FactureNO", textBoxXFactureNO.Text);
                    SqldataAdapterSellFacture.SelectCommand.Parameters.AddWithValue("@IsPre", Convert.ToInt32(!checkBoxXSell.Checked));
                    SqldataAdapterSellFacture.Fill(dataTableSellFacture);
                    if (dataTableSellFacture.Rows.Count > 0)
                        foreach (DataRow dr in dataTableSellFacture.Rows)
                            if ((decimal)dr["FormID"] != thisFormID)
                            {
                                MessageBox.Show("فاکتور دیگری با این شماره ثبت شده است", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.RightAlign);
                                return false;
                            }
                }
                // Applies to both new and loaded sell, pre and virtual factures; it is checked
                // only after the number checks have passed.
                if (comboBoxExSellerName.Text == "")
                {
                    MessageBox.Show(@"فیلد فروشنده غیر معتبر است");
                    return false;
                }
            }
            return true;
        }
    }
}
