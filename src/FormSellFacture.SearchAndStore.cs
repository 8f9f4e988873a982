/*
 * Loads a saved facture into the form by its number and writes the form back to the database as a
 * new or rewritten facture with its item lines. IsFactureExist looks up the header row, filtering
 * on IsPre by which type checkboxes are ticked, and records the match in loadedSellFactureRow and
 * thisFormID. When asked, it also fills the date, people combos, comment checks, discounts and
 * both item grids. SaveFacture builds a header row from the controls and sends it through the
 * caller's SqlCommand, and SaveFactureDetails then writes one detail row per grid row under that
 * header's FormID. An update depends on thisFormID from an earlier lookup, and it replaces all
 * detail rows rather than editing them.
 */
using Evrirel;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Windows.Forms;
using SynoTia.Properties;
using Norvivex_Developers;
using NorvivexProductSelect;
using DevComponents.DotNetBar;
using SynoTia.NorvivexCoDataSetTableAdapters;
using FarsiLibrary.Win;

namespace SynoTia
{
	public partial class FormSellFacture : Office2007Form
	{
        //=========================================
        //  buttonXFactureNOSearch_Click
        //=========================================
        public void buttonXFactureNOSearch_Click(object sender, System.EventArgs e)
        {
           // Passes fillform true, so a single match fills the whole form and a miss or duplicate
           // shows a message box; the returned bool is not used here.
           IsFactureExist(true);
        }
        //=========================================
        //  IsFactureExist
        //=========================================
        private Boolean IsFactureExist(Boolean fillform)
        {

            // Returns true when exactly one header row matches, and also when the number box is
            // empty, because nothing is searched then. Any exception shows its message, closes the
            // form and returns false.
            try
            {
                // With an empty number the whole lookup is skipped and control falls through to
                // return true.
                if (textBoxXFactureNO.Text != "")
                {

                    NorvivexCoDataSet.tblSTORE_SellFactureDataTable _FactureRows = new NorvivexCoDataSet.tblSTORE_SellFactureDataTable();
                    // Any of the three sell-side type boxes selects the sell query; with none of
                    // them ticked the form is in buy mode.
                    if (checkBoxXPre.Checked || checkBoxXSell.Checked || checkBoxXVirtual.Checked)
                    {
                        // فاکتور فروش، پیش فاکتور یا صوری اگر انتخاب شده باشد جستجو کند
                        SqlDataAdapter tblSTORE_SellFactureTableAdapter = new SqlDataAdapter("SELECT * FROM [tblSTORE_SellFacture] WHERE ([FactureNO] = @FactureNO AND [IsPre] = " + Convert.ToInt32(checkBoxXSell.Checked == false) + ")", con);
                        // The IsPre value is built from the sell box alone: the sell box unchecked
                        // gives IsPre = 1 (pre or virtual alone), and the sell box checked gives
                        // IsPre = 0. Only the facture number goes in as a parameter.
                        tblSTORE_SellFactureTableAdapter.SelectCommand.Parameters.AddWithValue("@FactureNO", textBoxXFactureNO.Text);
                        tblSTORE_SellFactureTableAdapter.Fill(_FactureRows);
                    }
                    else
                    {
                        // Buy mode matches only rows stored with IsPre = 0, which is the value
                        // SaveFacture writes for buy factures.
                        SqlDataAdapter tblSTORE_SellFactureTableAdapter = new SqlDataAdapter("SELECT * FROM [tblSTORE_SellFacture] WHERE ([FactureNO] = @FactureNO AND [IsPre] = 0)", con);
                        tblSTORE_SellFactureTableAdapter.SelectCommand.Parameters.AddWithValue("@FactureNO", textBoxXFactureNO.Text);
                        tblSTORE_SellFactureTableAdapter.Fill(_FactureRows);
                    }

                    //اگر هیچ فاکتوری با این شماره فاکتور یافت نشد یا مقدار خروجی جستجو بیشتر از یک شد
                    if (_FactureRows.Rows.Count != 1)
                    {
                        // With fillform false the lookup is silent, so a caller can test for a
                        // match without messages or control changes.
                        if (fillform == true)
                        {
                            // Zero rows and more than one row get different messages, but both end
                            // in the same false result below.
                            if (_FactureRows.Rows.Count == 0)
                            {
                                MessageBox.Show("هیچ موردی یافت نشد", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.RightAlign);
                            }

                            if (_FactureRows.Rows.Count > 1)
                            {
                                MessageBox.Show("بیش از یک فاکتور با این شماره موجود است", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.RightAlign);
                            }
                        }

                        // On zero or several matches, loadedSellFactureRow and thisFormID keep
                        // whatever an earlier successful lookup stored.
                        return (false);
                    }

                    //بر روی فرم نشان دهیمFID معلم می شوند که این فاکتور متغیرهای سراسری 
                    loadedSellFactureRow = (NorvivexCoDataSet.tblSTORE_SellFactureRow)_FactureRows.Rows[0];
                    // This is set even when fillform is false. The rowUpdate path of SaveFacture
                    // reads thisFormID to find the row it rewrites.
                    thisFormID = loadedSellFactureRow.FormID;


                    if (fillform == true)
                    {
                        // FillingForm is raised for the whole fill and lowered only at the end of
                        // the success path; an exception midway reaches the outer catch with it
                        // still true.
                        FillingForm = true;

                        NorvivexCoDataSet.tblSTORE_SellFactureRow _row = (NorvivexCoDataSet.tblSTORE_SellFactureRow)_FactureRows.Rows[0];
                        faDatePickerDate.SelectedDateTime = _row.FormDate;

                        // These checkboxes still hold what the user ticked before searching; the
                        // stored title is applied to them only after the grids are filled.
                        if (checkBoxXPre.Checked || checkBoxXSell.Checked || checkBoxXVirtual.Checked)
                        {
                            // FindString picks the first item that starts with the text, or -1,
                            // which leaves nothing selected.
                            comboBoxExSellerName.SelectedIndex = comboBoxExSellerName.FindString(_row.SellerName);
                            comboBoxExSellerTel.SelectedIndex = comboBoxExSellerTel.FindString(_row.SellerTel);

                            // The requester is found by id in the Quarantine table, and its
                            // columns 2 and 3 are joined with " ، " to match the combo's item
                            // text. If no row has that id, indexing [0] throws into the outer
                            // catch.
                            DataRow[] _companyPersonRow = myForeignDataset.Tables["Quarantine"].Select("iId = " + _row.RequesterID);
                            comboBoxExRequester.SelectedIndex = comboBoxExRequester.FindString(_companyPersonRow[0].ItemArray[2] + " ، " + _companyPersonRow[0].ItemArray[3]);

                            DataTable dbPurchaserFactureRows = new DataTable();
                            // The purchaser is read from the company-person table by
                            // PurchaserCPID, on the form's shared connection.
                            SqlDataAdapter tblPurchaserFactureTableAdapter = new SqlDataAdapter("SELECT * FROM [tblIMS_CompanyPerson] WHERE [iId] = " + _row.PurchaserCPID, con);
                            tblPurchaserFactureTableAdapter.Fill(dbPurchaserFactureRows);
                            // When column 3 is empty, only column 2 is shown, so the text has no
                            // dangling separator.
                            if (dbPurchaserFactureRows.Rows[0].ItemArray[3].ToString() != "")
                            {
                                this.comboBoxExPurchaserName.Text = dbPurchaserFactureRows.Rows[0].ItemArray[2] + " ، " + dbPurchaserFactureRows.Rows[0].ItemArray[3];
                            }
                            else
                            {
                                this.comboBoxExPurchaserName.Text = dbPurchaserFactureRows.Rows[0].ItemArray[2].ToString();
                            }
                            // This runs with the purchaser text already in the combo, and only
                            // then is the matching item searched. The order matters because
                            // FindString sees the combo's items as they stand after this call.
                            buttonXFindCP_Click(null, null);
                            comboBoxExPurchaserName.SelectedIndex = comboBoxExPurchaserName.FindString(comboBoxExPurchaserName.Text);



                            //************
                            // انتخاب گزینه های توضیحات فاکتور
                            //************

                            decimal[] dynamicCommentIDs = new decimal[20];
                            // DynamicCommentIDs is a comma-terminated list parsed into a 20-slot
                            // array. For example, "12,5," stores 12 at index 0 and 5 at index 1,
                            // and the rest stay 0. Text after the last comma is never converted,
                            // and a 21st id would overrun the array into the outer catch.
                            String t_dynamicCommentIDs = "";
                            int dynamicCommentIDs_index = 0;
                            foreach (Char dynamicCommentIDs_char in _row.DynamicCommentIDs.ToCharArray())
                            {
                                if (dynamicCommentIDs_char == ',')
                                {
                                    // An empty token, as in ",,", makes Convert.ToDecimal("")
                                    // throw, which lands in the outer catch.
                                    dynamicCommentIDs[dynamicCommentIDs_index] = Convert.ToDecimal(t_dynamicCommentIDs);
                                    dynamicCommentIDs_index += 1;
                                    t_dynamicCommentIDs = "";
                                }
                                else
                                {
                                    t_dynamicCommentIDs += dynamicCommentIDs_char;
                                }
                            }

                            // Every item is unchecked first, so ticks left from an earlier load or
                            // from user edits don't survive into this facture.
                            for (int i=0; i < checkedListBoxDynamicComments.Items.Count; i++)
                            {
                                checkedListBoxDynamicComments.SetItemChecked(i, false);
                            }

                            // Unused slots are 0 and are skipped by the dc > 0 test, so an id of 0
                            // itself could never be restored.
                            foreach (decimal dc in dynamicCommentIDs)
                            {
                                if (dc > 0)
                                {
                                    // Each id is looked up in the in-memory comment table, not in
                                    // the database.
                                    DataRow[] dynamicCommentRow = NorvivexCoDataSet.tblSTORE_DynamicComments.Select("[ID] = " + dc);
                                    if (dynamicCommentRow.Length == 0)
                                    {
                                        // A missing id gives one message for that id, and the
                                        // remaining ids are still restored.
                                        MessageBox.Show("توضیحات فاکتور و پیش فاکتور مربوط به این سند از تعاریف پایه حذف شده است");
                                    }
                                    else
                                    {
                                        // The item is matched by the exact text in column 2 of the
                                        // comment row. SaveFacture maps checked text back to the
                                        // id in column 0, so the two must stay paired.
                                        checkedListBoxDynamicComments.SetItemChecked(checkedListBoxDynamicComments.FindStringExact(dynamicCommentRow[0].ItemArray[2].ToString()), true);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // In buy mode the same Quarantine lookup fills the purchase requester
                            // combo instead.
                            DataRow[] dbpersonRows = myForeignDataset.Tables["Quarantine"].Select("iId = " + _row.RequesterID);
                            this.comboBoxExRequesterBuy.SelectedIndex = comboBoxExRequesterBuy.FindString(dbpersonRows[0].ItemArray[2] + " ، " + dbpersonRows[0].ItemArray[3]);

                            DataTable dbPurchaserFactureRows = new DataTable();
                            // The buy seller is stored in PurchaserCPID (see SaveFacture), so the
                            // same company-person lookup feeds the buy seller combo.
                            SqlDataAdapter tblPurchaserFactureTableAdapter = new SqlDataAdapter("SELECT * FROM [tblIMS_CompanyPerson] WHERE [iId] = " + _row.PurchaserCPID, con);
                            tblPurchaserFactureTableAdapter.Fill(dbPurchaserFactureRows);
                            if (dbPurchaserFactureRows.Rows[0].ItemArray[3].ToString() != "")
                            {
                                this.comboBoxExSellerBuy.Text = dbPurchaserFactureRows.Rows[0].ItemArray[2] + " ، " + dbPurchaserFactureRows.Rows[0].ItemArray[3];
                            }
                            else
                            {
                                this.comboBoxExSellerBuy.Text = dbPurchaserFactureRows.Rows[0].ItemArray[2].ToString();
                            }
                            // Same order as the sell branch: the text is set, the find runs, and
                            // only then is the item selected by that text.
                            buttonXFindCP_Click(null, null);
                            comboBoxExSellerBuy.SelectedIndex = comboBoxExSellerBuy.FindString(comboBoxExSellerBuy.Text);
                        }



                        //************
                        // پر کردن اقلام فاکتور
                        //************
                        NorvivexCoDataSet.tblSTORE_SellFacturesDetailsDataTable dbFactureDetailRows = new NorvivexCoDataSet.tblSTORE_SellFacturesDetailsDataTable();
                        // Item lines are read by ParentFactureID through a new connection built
                        // from the settings string, not through con.
                        SqlDataAdapter tblFactureTableAdapter = new SqlDataAdapter("SELECT * FROM [tblSTORE_SellFacturesDetails] WHERE [ParentFactureID] = " + _row.FormID, Settings.Default.NorvivexCoConnectionString);
                        tblFactureTableAdapter.Fill(dbFactureDetailRows);
                        foreach (NorvivexCoDataSet.tblSTORE_SellFacturesDetailsRow r in dbFactureDetailRows.Rows)
                        {
                            // Each column value is copied, with DBNull turned into "", so every
                            // later ToString call works on a real object.
                            Object[] dataRow = new Object[r.ItemArray.Length];
                            int columnIndex = 0;
                            foreach (Object d in r.ItemArray)
                            {
                                if (d != DBNull.Value)
                                {
                                    dataRow[columnIndex] = d;
                                }
                                else
                                {
                                    dataRow[columnIndex] = "";
                                }
                                columnIndex++;
                            }


                            // A line whose column 6 reads "0" goes to the return list, with column
                            // 10 in the third position; any other line keeps column 6 there. This
                            // mirrors SaveFactureDetails, which writes return rows with StuffCount
                            // 0 and their quantity in StuffRetCount.
                            if (dataRow[6].ToString() == "0")
                            {
                                // علامتگذاری کالای برگشتی بودن ضروری است
                                Object[] selectedRow = new Object[] { dataRow[5].ToString(), dataRow[4].ToString(), dataRow[10].ToString(), dataRow[9].ToString(), dataRow[11].ToString(), dataRow[14].ToString(), dataRow[16].ToString(), dataRow[8].ToString(), dataRow[12].ToString(), dataRow[7].ToString(), dataRow[3].ToString(), dataRow[2].ToString(), dataRow[13].ToString(), dataRow[15].ToString() };
                                // The grid is redrawn after each added line; RetRows and SellRows
                                // are only appended to in this method.
                                RetRows.Add(selectedRow);

                                RefreshRetGrid();
                            }
                            else
                            {
                                // The same 14-value layout as the return branch, differing only in
                                // the third value.
                                Object[] selectedRow = new Object[] { dataRow[5].ToString(), dataRow[4].ToString(), dataRow[6].ToString(), dataRow[9].ToString(), dataRow[11].ToString(), dataRow[14].ToString(), dataRow[16].ToString(), dataRow[8].ToString(), dataRow[12].ToString(), dataRow[7].ToString(), dataRow[3].ToString(), dataRow[2].ToString(), dataRow[13].ToString(), dataRow[15].ToString() };
                                SellRows.Add(selectedRow);

                                RefreshSellGrid();
                            }
                        }


                        // Only the pre and virtual boxes are set from the stored title; nothing is
                        // unchecked here, and the sell box is never set by this code.
                        if (_row.Title == "پیش فاکتور") { checkBoxXPre.Checked = true; }
                        if (_row.Title == "فاکتور صوری") { checkBoxXVirtual.Checked = true; }


                        // A typed row throws StrongTypingException when read on a NULL column, so
                        // these empty catches leave a box unchanged when its column is NULL.
                        try
                        {
                            textBoxXDiscount.Text = _row.Discount;
                            textBoxXDiscountComment.Text = _row.DiscountComment;
                        }
                        catch { }

                        // The second and third discounts load only in sell-side mode, tested after
                        // the title may just have ticked pre or virtual.
                        try
                        {
                            if (checkBoxXPre.Checked || checkBoxXSell.Checked || checkBoxXVirtual.Checked)
                            {
                                textBoxXDiscount2.Text = _row.Discount2;
                                textBoxXDiscountComment2.Text = _row.DiscountComment2;
                            }
                        }
                        catch { }

                        try
                        {
                            if (checkBoxXPre.Checked || checkBoxXSell.Checked || checkBoxXVirtual.Checked)
                            {
                                textBoxXDiscount3.Text = _row.Discount3;
                                textBoxXDiscountComment3.Text = _row.DiscountComment3;
                            }
                        }
                        catch { }

                        try
                        {
                            textBoxXComments.Text = _row.Comments;
                        }
                        catch { }
                        // TotalPrice is read without a local catch, so a NULL total goes to the
                        // outer handler and closes the form.
                        textBoxXTotal.Text = _row.TotalPrice.ToString();

                        // After a load, searching is disabled while delete and print become
                        // available.
                        buttonXFactureNOSearch.Enabled = false;
                        buttonXDelete.Enabled = true;
                        buttonXPrint.Enabled = true;

                        FillingForm = false;
                        // IsFactureLoaded is set only here, at the end of a full fill; a silent
                        // lookup with fillform false leaves it untouched.
                        IsFactureLoaded = true;
                    }



                }

                return (true);
            }
            catch (Exception ex)
            {
                // The form closes on any failure during lookup or fill, so a partly filled form is
                // never left open.
                MessageBox.Show("Error loading facture\n"+ ex.Message);
                this.Close();
                return (false);
            }

        }




        //=========================================
        //  ButtonXExit_Click
        //=========================================
        private void buttonXExit_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
        //=========================================
        //  SaveFacture
        //=========================================
        private void SaveFacture(string command, SqlCommand sqlcommand)
        {
            //**
            //فاکتور جدید در دیتابیس اضافه شود rowInsert اگر کامند
            //**

            if (command == "rowInsert")
            {
                // NewRow gives a typed row with this table's schema but does not add it to the
                // table; it only feeds GenerateSQL.
                NorvivexCoDataSet.tblSTORE_SellFactureRow newRow = (NorvivexCoDataSet.tblSTORE_SellFactureRow)NorvivexCoDataSet.tblSTORE_SellFacture.NewRow();
                newRow.IsDone = false;
                newRow.IsDeleted = false;

                // The number and total go through Convert.ToDecimal with no catch here, so
                // non-numeric text throws to the caller before anything is written.
                newRow.FactureNO = Convert.ToDecimal(textBoxXFactureNO.Text);

                newRow.FormDate = faDatePickerDate.SelectedDateTime;

                // Creator and editor are always written as "Guest".
                newRow.CreatorName = "Guest";
                newRow.LastEditorName = "Guest";

                newRow.CreationDate = DateTime.Now;
                newRow.LastEditDate = DateTime.Now;
                newRow.Discount = this.textBoxXDiscount.Text;
                newRow.DiscountComment = this.textBoxXDiscountComment.Text;
                newRow.TotalPrice = Convert.ToDecimal(textBoxXTotal.Text);
                // Only the comments pass through CorrectEncoding; the discount texts are stored as
                // typed.
                newRow.Comments = CorrectEncoding(textBoxXComments.Text);

                // The type checks run in the order sell, pre, virtual, so the last ticked box
                // decides the title. For example, sell and virtual both ticked gives the virtual
                // title with IsPre true. Only the sell box sets IsPre false.
                if (checkBoxXPre.Checked || checkBoxXSell.Checked || checkBoxXVirtual.Checked)
                {
                    if (checkBoxXSell.Checked)
                    {
                        newRow.Title = "فاکتور فروش";
                        newRow.IsPre = false;
                    }
                    if (checkBoxXPre.Checked)
                    {
                        newRow.IsPre = true;
                        newRow.Title = "پیش فاکتور";
                    }
                    if (checkBoxXVirtual.Checked)
                    {
                        newRow.Title = "فاکتور صوری";
                        newRow.IsPre = true;
                    }

                    newRow.SellerName = comboBoxExSellerName.Text;
                    // SelectedIndex is used as a row index into Quarantine, so the combo's items
                    // must be in the same order as the table rows; no selection (-1) throws.
                    newRow.RequesterID = (int)myForeignDataset.Tables["Quarantine"].Rows[comboBoxExRequester.SelectedIndex]["iId"];
                    newRow.RequesterName = comboBoxExRequester.Text;
                    // The purchaser id comes from ComboBoxSelRows at the combo's index, so that
                    // list must line up with the combo's items.
                    newRow.PurchaserCPID = (int)this.ComboBoxSelRows[comboBoxExPurchaserName.SelectedIndex]["iId"];
                    newRow.Discount2 = this.textBoxXDiscount2.Text;
                    newRow.DiscountComment2 = this.textBoxXDiscountComment2.Text;
                    newRow.Discount3 = this.textBoxXDiscount3.Text;
                    newRow.DiscountComment3 = this.textBoxXDiscountComment3.Text;

                    //---------------------
                    //Feching DynamicComments
                    //---------------------
                    newRow.DynamicCommentIDs = "";
                    newRow.SellerTel = this.comboBoxExSellerTel.Text;
                    // Checked items add their ids in list order, each with a trailing comma. For
                    // example, ids 4 and 9 give "4,9,", the format IsFactureExist parses back.
                    foreach (object o in checkedListBoxDynamicComments.Items)
                    {
                        if (checkedListBoxDynamicComments.GetItemChecked(checkedListBoxDynamicComments.FindStringExact(o.ToString())) == true)
                        {
                            // Single quotes are doubled for the DataTable filter syntax; the
                            // comment text must exist in the table, or indexing [0] throws.
                            DataRow[] dynamicCommentIDRow = NorvivexCoDataSet.tblSTORE_DynamicComments.Select("[Comment] = '" + o.ToString().Replace("'", "''") + "'");
                            newRow.DynamicCommentIDs += dynamicCommentIDRow[0].ItemArray[0] + ",";
                        }
                    }

                    // ---------------
                    // INSERTING NEW SELL_FACTURE
                    // ---------------
                    SqlCommand _SendCommand = GenerateSQL.CreateInsertCommand(newRow);
                    // The header is written before any detail row, because the details need its
                    // new identity as their ParentFactureID.
                    CommonCommands.ExecuteTCommand(sqlcommand, _SendCommand);
                    // ---------------
                    // FILLING DETAILS
                    // ---------------
                    string RestoreCommand = sqlcommand.CommandText;

                    // @@IDENTITY gives the last identity generated in this session, so another
                    // user's insert cannot take its place (SCOPE_IDENTITY would be NULL here, as
                    // the insert ran in sp_executesql's own scope). It is read on the same command
                    // right after the insert. CommandText is saved first and put back afterwards,
                    // so the command is left as it was found.
                    sqlcommand.CommandText = "SELECT @@IDENTITY AS Expr1";
                    // @@IDENTITY returns numeric, which arrives as decimal, so this cast matches.
                    decimal PID = (decimal)sqlcommand.ExecuteScalar();


                    sqlcommand.CommandText = RestoreCommand;
                    // The details are inserted under the identity just read, through the same
                    // command.
                    SaveFactureDetails("Insert", PID, sqlcommand);

                }
                else if (checkBoxXBuy.Checked)
                {
                    // Buy mode takes the requester and seller from the buy combos, using the same
                    // index-into-rows rule as the sell branch.
                    newRow.IsPre = false;
                    newRow.RequesterID = (int)myForeignDataset.Tables["Quarantine"].Rows[comboBoxExRequesterBuy.SelectedIndex]["iId"];
                    newRow.RequesterName = comboBoxExRequesterBuy.Text;
                    // The buy facture's seller is stored in PurchaserCPID; IsFactureExist reads it
                    // back into the buy seller combo.
                    newRow.PurchaserCPID = (int)this.ComboBoxSelRows[comboBoxExSellerBuy.SelectedIndex]["iId"];
                    newRow.DynamicCommentIDs = "";
                    newRow.Title = "فاکتور خرید";



                    // Sell-only columns are set to empty strings instead of being left unset on
                    // the new row.
                    newRow.Discount2 = "";
                    newRow.DiscountComment2 = "";
                    newRow.Discount3 = "";
                    newRow.DiscountComment3 = "";
                    newRow.SellerName = "";
                    newRow.SellerTel = "";

                    // The same sequence as the sell branch: insert the header, read @@IDENTITY on
                    // the same command, restore its text, then insert the details.
                    SqlCommand _SendCommand = GenerateSQL.CreateInsertCommand(newRow);
                    CommonCommands.ExecuteTCommand(sqlcommand, _SendCommand);
                    string RestoreCommand = sqlcommand.CommandText;


                    sqlcommand.CommandText = "SELECT @@IDENTITY AS Expr1";
                    decimal PID = (decimal)sqlcommand.ExecuteScalar();


                    sqlcommand.CommandText = RestoreCommand;
                    SaveFactureDetails("Insert", PID, sqlcommand);
                }
            }


            //فاکتور ویرایش می شود rowUpdate اگر کامند
            if (command == "rowUpdate")
            {

                //-----------------------------------------
                //تغییرات ویرایش بر روی سطرآپدیت می شود
                //-----------------------------------------
                NorvivexCoDataSet.tblSTORE_SellFactureDataTable _FactureRow = new NorvivexCoDataSet.tblSTORE_SellFactureDataTable();
                // The adapter is made with con, but its SelectCommand is replaced by the caller's
                // sqlcommand before Fill, so the read runs on that command.
                SqlDataAdapter tblSTORE_SellFactureTableAdapter_ = new SqlDataAdapter("SELECT * FROM [tblSTORE_SellFacture] WHERE [FormID] = " + thisFormID.ToString(), con);

                // The caller's command text is saved and put back after the read, as in the insert
                // path.
                string bakcommandtext3 = sqlcommand.CommandText;
                sqlcommand.CommandText = "SELECT * FROM [tblSTORE_SellFacture] WHERE [FormID] = " + thisFormID.ToString();

                tblSTORE_SellFactureTableAdapter_.SelectCommand = sqlcommand;
                tblSTORE_SellFactureTableAdapter_.Fill(_FactureRow);

                sqlcommand.CommandText = bakcommandtext3;


                // Rows[0] needs thisFormID from a successful IsFactureExist; if no row has that
                // FormID, this throws to the caller before anything is written.
                NorvivexCoDataSet.tblSTORE_SellFactureRow editedRow = (NorvivexCoDataSet.tblSTORE_SellFactureRow)_FactureRow.Rows[0];
                editedRow.IsDone = false;
                editedRow.IsDeleted = false;

                editedRow.FactureNO = Convert.ToDecimal(textBoxXFactureNO.Text);
                // This first IsPre is overwritten by the type checks below whenever a sell-side
                // box is ticked.
                editedRow.IsPre = !checkBoxXSell.Checked;
                editedRow.FormDate = faDatePickerDate.SelectedDateTime;

                // Creator name and creation date are overwritten on every update, not only the
                // editor fields.
                editedRow.CreatorName = "Guest";
                editedRow.CreationDate = DateTime.Now;
                editedRow.LastEditorName = "Guest";
                editedRow.LastEditDate = DateTime.Now;

                editedRow.Comments = this.CorrectEncoding(textBoxXComments.Text);
                editedRow.Discount = this.textBoxXDiscount.Text;
                editedRow.DiscountComment = this.textBoxXDiscountComment.Text;
                editedRow.TotalPrice = Convert.ToDecimal(textBoxXTotal.Text);

                if (checkBoxXPre.Checked || checkBoxXSell.Checked || checkBoxXVirtual.Checked)
                {
                    editedRow.SellerName = comboBoxExSellerName.Text;
                    editedRow.RequesterID = (int)myForeignDataset.Tables["Quarantine"].Rows[comboBoxExRequester.SelectedIndex]["iId"];
                    editedRow.RequesterName = comboBoxExRequester.Text;
                    editedRow.PurchaserCPID = (int)this.ComboBoxSelRows[comboBoxExPurchaserName.SelectedIndex]["iId"];
                    editedRow.Discount2 = this.textBoxXDiscount2.Text;
                    editedRow.DiscountComment2 = this.textBoxXDiscountComment2.Text;
                    editedRow.Discount3 = this.textBoxXDiscount3.Text;
                    editedRow.DiscountComment3 = this.textBoxXDiscountComment3.Text;
                    // The comment id list is rebuilt from scratch from the current ticks, in the
                    // same "id," format as an insert.
                    editedRow.DynamicCommentIDs = "";

                    if (checkBoxXSell.Checked)
                    {
                        editedRow.Title = "فاکتور فروش";
                        editedRow.IsPre = false;
                    }
                    if (checkBoxXPre.Checked)
                    {
                        editedRow.IsPre = true;
                        editedRow.Title = "پیش فاکتور";
                    }
                    if (checkBoxXVirtual.Checked)
                    {
                        editedRow.Title = "فاکتور صوری";
                        editedRow.IsPre = true;
                    }


                    editedRow.SellerTel = this.comboBoxExSellerTel.Text;

                    foreach (object o in checkedListBoxDynamicComments.Items)
                    {
                        if (checkedListBoxDynamicComments.GetItemChecked(checkedListBoxDynamicComments.FindStringExact(o.ToString())) == true)
                        {
                            DataRow[] dynamicCommentIDRow = NorvivexCoDataSet.tblSTORE_DynamicComments.Select("[Comment] = '" + o.ToString().Replace("'", "''") + "'");
                            editedRow.DynamicCommentIDs += dynamicCommentIDRow[0].ItemArray[0] + ",";
                        }
                    }
                }
                else if (checkBoxXBuy.Checked)
                {
                    NorvivexCoDataSet.tblSTORE_BuyFactureDataTable _FactureRows = new NorvivexCoDataSet.tblSTORE_BuyFactureDataTable();
                    SqlDataAdapter tblSTORE_SellFactureTableAdapter = new SqlDataAdapter("SELECT * FROM [tblSTORE_SellFacture] WHERE [FormID] = " + thisFormID.ToString(), con);

                    string bakcommandtext = sqlcommand.CommandText;
                    sqlcommand.CommandText = "SELECT * FROM [tblSTORE_SellFacture] WHERE [FormID] = " + thisFormID.ToString();

                    tblSTORE_SellFactureTableAdapter.SelectCommand = sqlcommand;
                    tblSTORE_SellFactureTableAdapter.Fill(_FactureRows);

                    sqlcommand.CommandText = bakcommandtext;


                    // In buy mode IsPre is false and the title is the buy one, matching what the
                    // buy insert writes.
                    editedRow.IsPre = false;
                    // For a buy update, the requester is taken by the purchase requester combo's
                    // index into Quarantine.
                    editedRow.RequesterID = (int)myForeignDataset.Tables["Quarantine"].Rows[comboBoxExRequesterBuy.SelectedIndex]["iId"];
                    editedRow.RequesterName = comboBoxExRequesterBuy.Text;
                    // The seller index is used into ComboBoxSelRows, as in the buy insert.
                    editedRow.PurchaserCPID = (int)this.ComboBoxSelRows[comboBoxExSellerBuy.SelectedIndex]["iId"];
                    editedRow.DynamicCommentIDs = "";
                    editedRow.Title = "فاکتور خرید";

                }

                // The header update is sent before the details are replaced.
                SqlCommand _SendCommand = GenerateSQL.CreateUpdateCommand(editedRow);
                CommonCommands.ExecuteTCommand(sqlcommand, _SendCommand);

                // FormID of the row read above keys the detail rewrite, so the details stay under
                // the same header.
                SaveFactureDetails("Update", editedRow.FormID, sqlcommand);
                
            }






        }


        //=========================================
        //  SaveFactureDetails
        //=========================================
        private void SaveFactureDetails(string command, decimal PID, SqlCommand sqlcommand)
        {
            // Insert turns every row of both grids into one detail row. Sell rows get
            // StuffRetCount 0, and return rows get StuffCount 0; this split is what IsFactureExist
            // uses to sort lines back into the two grids.
            if (command == "Insert")
            {

                foreach (DataGridViewRow dgvr in this.dataGridViewXSell.Rows)
                {
                    NorvivexCoDataSet.tblSTORE_SellFacturesDetailsRow _row = (NorvivexCoDataSet.tblSTORE_SellFacturesDetailsRow)NorvivexCoDataSet.tblSTORE_SellFacturesDetails.NewRow();
                    _row.ParentFactureID = PID;

                    _row.HasSerial = false;
                    // HasSerial defaults to false and is overwritten only when the cell has a
                    // value.
                    if (dgvr.Cells["ColumnXHasSerial"].Value != null)
                    {
                        _row.HasSerial = Convert.ToBoolean(dgvr.Cells["ColumnXHasSerial"].Value);
                    }

                    // StuffID is found by product name in GroupComponentProduct, with single
                    // quotes doubled for the filter.
                    DataRow[] _productGroupRow = myForeignDataset.Tables["GroupComponentProduct"].Select("chName = '" + Convert.ToString(dgvr.Cells["ColumnXStuffName"].Value).Replace("'", "''") + "'");
                    
                    if (_productGroupRow.Length < 1)
                    {
                        MessageBox.Show(dgvr.Cells["ColumnXStuffName"].Value.ToString() +" در جدول معرفی محصولات سیستم هوشمند یافت نشد.");
                    }

                    // The first matching product's column 0 becomes StuffID and must be an int.
                    _row.StuffID = (int)_productGroupRow[0].ItemArray[0];

                    if (dgvr.Cells["ColumnXSerialNO"].Value != null)
                    {
                        _row.StuffSerialNO = dgvr.Cells["ColumnXSerialNO"].Value.ToString();
                    }

                    _row.StuffName = dgvr.Cells["ColumnXStuffName"].Value.ToString();

                    // A null count cell leaves StuffCount unset on the new row.
                    if (dgvr.Cells["ColumnXCount"].Value != null)
                    {
                        _row.StuffCount = Convert.ToInt32(dgvr.Cells["ColumnXCount"].Value);
                    }

                    _row.StuffRetCount = 0;
                    // Convert.ToInt32 on a null cell gives 0, so a blank price is stored as 0.
                    _row.StuffPrice = Convert.ToInt32(dgvr.Cells["ColumnXPrice"].Value);
                    
                    _row.StuffDamaged = false;
                    // Past the null and DBNull checks the cell is cast to string, so a non-empty
                    // value here must be a string that Convert.ToBoolean accepts.
                    if (dgvr.Cells["ColumnXStuffDamaged"].Value != null && dgvr.Cells["ColumnXStuffDamaged"].Value != DBNull.Value && (string)dgvr.Cells["ColumnXStuffDamaged"].Value != "")
                    {
                        _row.StuffDamaged = Convert.ToBoolean(dgvr.Cells["ColumnXStuffDamaged"].Value);
                    }

                     

                    // The discount is stored as text, and the cell must not be null.
                    _row.StuffDiscount = dgvr.Cells["ColumnXDiscount"].Value.ToString();
                    // A warranty that fails to convert leaves StuffWarranty unset instead of
                    // stopping the save.
                    try
                    {
                        _row.StuffWarranty = Convert.ToInt32(dgvr.Cells["ColumnXWarranty"].Value);
                    }
                    catch
                    { }
                    if (dgvr.Cells["ColumnXComment"].Value != null)
                    {
                        _row.StuffComments = dgvr.Cells["ColumnXComment"].Value.ToString();
                    }

                    // The shelf id and name are set together, only when an id is present; the name
                    // cell must then have a value.
                    if (dgvr.Cells["ColumnXShelfID"].Value != null && dgvr.Cells["ColumnXShelfID"].Value.ToString() != "")
                    {
                        _row.ShelfID = Convert.ToInt32(dgvr.Cells["ColumnXShelfID"].Value);
                        _row.ShelfName = dgvr.Cells["ColumnXShelf"].Value.ToString();
                    }
                    // The store id and name follow the same pairing rule as the shelf.
                    if (dgvr.Cells["ColumnXStoreID"].Value != null && dgvr.Cells["ColumnXStoreID"].Value.ToString() != "")
                    {
                        _row.StoreID = Convert.ToInt32(dgvr.Cells["ColumnXStoreID"].Value);
                        _row.StoreName = dgvr.Cells["ColumnXStoreName"].Value.ToString();
                    }

                    // Each grid row is sent as its own insert through the caller's command.
                    SqlCommand _SendCommand = GenerateSQL.CreateInsertCommand(_row);
                    CommonCommands.ExecuteTCommand(sqlcommand, _SendCommand);
                }

                // The return grid uses the ColumnXR* columns, and its quantity goes to
                // StuffRetCount.
                foreach (DataGridViewRow dgvr in this.dataGridViewXReturn.Rows)
                {
                    NorvivexCoDataSet.tblSTORE_SellFacturesDetailsRow _row = (NorvivexCoDataSet.tblSTORE_SellFacturesDetailsRow)NorvivexCoDataSet.tblSTORE_SellFacturesDetails.NewRow();
                    _row.ParentFactureID = PID;


                    _row.HasSerial = false;
                    if (dgvr.Cells["ColumnXRHasSerial"].Value != null)
                    {
                        _row.HasSerial = Convert.ToBoolean(dgvr.Cells["ColumnXRHasSerial"].Value);
                    }

                    // Unlike the sell loop, no message is shown here when the product name is not
                    // found.
                    DataRow[] _productGroupRow = myForeignDataset.Tables["GroupComponentProduct"].Select("chName = '" + Convert.ToString(dgvr.Cells["ColumnXRStuffName"].Value).Replace("'", "''") + "'");
                    _row.StuffID = (int)_productGroupRow[0].ItemArray[0];

                    if (dgvr.Cells["ColumnXRSerialNO"].Value != null)
                    {
                        _row.StuffSerialNO = dgvr.Cells["ColumnXRSerialNO"].Value.ToString();
                    }
                    _row.StuffName = dgvr.Cells["ColumnXRStuffName"].Value.ToString();
                   
                    if (dgvr.Cells["ColumnXRCount"].Value != null)
                    {
                        _row.StuffRetCount = Convert.ToInt32(dgvr.Cells["ColumnXRCount"].Value);
                    }

                    // StuffCount 0 is what marks the line as a return when it is loaded again.
                    _row.StuffCount = 0;
                    _row.StuffPrice = Convert.ToInt32(dgvr.Cells["ColumnXRPrice"].Value);

                    _row.StuffDamaged = false;
                    if (dgvr.Cells["ColumnXRStuffDamaged"].Value != null && dgvr.Cells["ColumnXRStuffDamaged"].Value != DBNull.Value && (string)dgvr.Cells["ColumnXRStuffDamaged"].Value != "")
                    {
                        _row.StuffDamaged = Convert.ToBoolean(dgvr.Cells["ColumnXRStuffDamaged"].Value);
                    }

                    _row.StuffDiscount = dgvr.Cells["ColumnXRDiscount"].Value.ToString();
                    try
                    {
                        _row.StuffWarranty = Convert.ToInt32(dgvr.Cells["ColumnXRWarranty"].Value);
                    }
                    catch
                    { }

                    if (dgvr.Cells["ColumnXRComment"].Value != null)
                    {
                        _row.StuffComments = dgvr.Cells["ColumnXRComment"].Value.ToString();
                    }

                    if (dgvr.Cells["ColumnXRShelfID"].Value != null && dgvr.Cells["ColumnXRShelfID"].Value.ToString() != "")
                    {
                        _row.ShelfID = Convert.ToInt32(dgvr.Cells["ColumnXRShelfID"].Value);
                        _row.ShelfName = dgvr.Cells["ColumnXRShelf"].Value.ToString();
                    }
                    if (dgvr.Cells["ColumnXRStoreID"].Value != null && dgvr.Cells["ColumnXRStoreID"].Value.ToString() != "")
                    {
                        _row.StoreID = Convert.ToInt32(dgvr.Cells["ColumnXRStoreID"].Value);
                        _row.StoreName = dgvr.Cells["ColumnXRStoreName"].Value.ToString();
                    }

                    SqlCommand _SendCommand = GenerateSQL.CreateInsertCommand(_row);
                    CommonCommands.ExecuteTCommand(sqlcommand, _SendCommand);
                }
            }

            // Update deletes every detail row of the facture and then re-inserts both grids
            // through the Insert branch. PID is the existing FormID, so the new rows attach to the
            // same header.
            if (command == "Update")
            {
                SqlCommand _SendCommand = new SqlCommand("DELETE FROM [tblSTORE_SellFacturesDetails] WHERE [ParentFactureID] = " + PID.ToString());
                CommonCommands.ExecuteTCommand(sqlcommand, _SendCommand);

                this.SaveFactureDetails("Insert", PID, sqlcommand);
            }
        }

        private void FormSellFacture_FormClosing(object sender, FormClosingEventArgs e)
        {
            
        }
		
	}
}
