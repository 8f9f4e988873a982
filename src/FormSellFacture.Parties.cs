using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using DevComponents.DotNetBar.Controls;

namespace SynoTia
{
    public partial class FormSellFacture
    {
        //=========================================
        //  Invoice type
        //=========================================
        // The four boxes have the RadioButton style, so checking one unchecks the other three.
        // Each one, when checked, gives the form the title SaveFacture stores for its type.
        private void checkBoxXSell_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBoxXSell.Checked)
                this.Text = "فاکتور فروش";
        }

        private void checkBoxXPre_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBoxXPre.Checked)
                this.Text = "پیش فاکتور";
        }

        private void checkBoxXVirtual_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBoxXVirtual.Checked)
                this.Text = "فاکتور صوری";
        }

        private void checkBoxXBuy_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBoxXBuy.Checked)
                this.Text = "فاکتور خرید";
            // A purchase shows the purchase-side party panel (row 2) in place of the sale-side
            // one (row 1), and the other types the other way round.
            float panelHeight = tableLayoutPanel1.RowStyles[1].Height + tableLayoutPanel1.RowStyles[2].Height;
            tableLayoutPanel1.RowStyles[1].Height = checkBoxXBuy.Checked ? 0 : panelHeight;
            tableLayoutPanel1.RowStyles[2].Height = checkBoxXBuy.Checked ? panelHeight : 0;
            // The second and third discounts apply only to sale-side invoices: SaveFacture writes
            // them empty for a purchase, so they are emptied (and the totals follow) and shut.
            if (checkBoxXBuy.Checked)
            {
                textBoxXDiscount2.Text = "";
                textBoxXDiscountComment2.Text = "";
                textBoxXDiscount3.Text = "";
                textBoxXDiscountComment3.Text = "";
            }
            textBoxXDiscount2.Enabled = !checkBoxXBuy.Checked;
            textBoxXDiscountComment2.Enabled = !checkBoxXBuy.Checked;
            textBoxXDiscount3.Enabled = !checkBoxXBuy.Checked;
            textBoxXDiscountComment3.Enabled = !checkBoxXBuy.Checked;
        }

        //=========================================
        //  Companies and persons
        //=========================================
        private void buttonXFindCP_Click(object sender, EventArgs e)
        {
            // IsFactureExist puts "name ، second part" in the combo, so only the name is searched.
            ComboBoxEx comboBoxParty = checkBoxXBuy.Checked ? comboBoxExSellerBuy : comboBoxExPurchaserName;
            FillCompanyPerson(comboBoxParty.Text.Split(new string[] { " ، " }, StringSplitOptions.None)[0]);
        }

        private void buttonXRefreshCP_Click(object sender, EventArgs e)
        {
            FillCompanyPerson(null);
        }

        // The purchase panel's search and refresh buttons: the purchase side is the active one
        // while that panel shows.
        private void buttonXFindCPBuy_Click(object sender, EventArgs e)
        {
            buttonXFindCP_Click(sender, e);
        }

        private void buttonXRefreshCPBuy_Click(object sender, EventArgs e)
        {
            buttonXRefreshCP_Click(sender, e);
        }

        // Lists in the active side's party combo the companies and persons whose name holds
        // strName (all of them for null), and keeps their rows in ComboBoxSelRows in the order
        // of the combo's items. The other side's combo is emptied, since its items no longer
        // match ComboBoxSelRows.
        private void FillCompanyPerson(string strName)
        {
            ComboBoxEx comboBoxParty = checkBoxXBuy.Checked ? comboBoxExSellerBuy : comboBoxExPurchaserName;
            ProgressBarX progressBarParty = checkBoxXBuy.Checked ? progressBarXCompanyPersonBuy : progressBarXCompanyPerson;
            string strText = comboBoxParty.Text;
            progressBarParty.Visible = true;
            progressBarParty.Refresh();

            DataTable dtCompanyPerson = new DataTable();
            SqlDataAdapter myDataAdapter = new SqlDataAdapter("SELECT * FROM [tblIMS_CompanyPerson] ORDER BY [chName]", con);
            if (strName != null)
            {
                myDataAdapter.SelectCommand.CommandText = "SELECT * FROM [tblIMS_CompanyPerson] WHERE [chName] LIKE @chName ORDER BY [chName]";
                myDataAdapter.SelectCommand.Parameters.AddWithValue("@chName", "%" + strName + "%");
            }
            myDataAdapter.Fill(dtCompanyPerson);

            ComboBoxEx comboBoxOther = checkBoxXBuy.Checked ? comboBoxExPurchaserName : comboBoxExSellerBuy;
            comboBoxOther.Items.Clear();
            comboBoxOther.Text = "";
            comboBoxParty.Items.Clear();
            List<string> itemTexts = new List<string>();
            foreach (DataRow dr in dtCompanyPerson.Rows)
            {
                // Shown as IsFactureExist looks for it: "name ، second part", or the name alone.
                if (dr.ItemArray[3].ToString() != "")
                    itemTexts.Add(dr.ItemArray[2].ToString() + " ، " + dr.ItemArray[3].ToString());
                else
                    itemTexts.Add(dr.ItemArray[2].ToString());
                comboBoxParty.Items.Add(itemTexts[itemTexts.Count - 1]);
            }
            // comboBoxExSellerBuy is Sorted, so its items need not be in the query's order: each
            // item takes the first row not yet taken that shows its text.
            List<DataRow> selRows = new List<DataRow>();
            foreach (object item in comboBoxParty.Items)
            {
                int index = itemTexts.IndexOf(item.ToString());
                selRows.Add(dtCompanyPerson.Rows[index]);
                itemTexts[index] = null;
            }
            ComboBoxSelRows = selRows.ToArray();
            comboBoxParty.Text = strText;
            progressBarParty.Visible = false;
        }

        private void comboBoxExSellerBuy_SelectedIndexChanged(object sender, EventArgs e)
        {
            DataRow drSeller = ComboBoxSelRows[comboBoxExSellerBuy.SelectedIndex];
            labelXAddressSell.Text = drSeller.ItemArray[22].ToString();
            labelXSellerMobile.Text = drSeller.ItemArray[18].ToString();
            labelXSellerTel.Text = drSeller.ItemArray[8].ToString();
            DataTable sellerRequester = new DataTable();
            SqlDataAdapter SqlDataAdapterSellerRequester = new SqlDataAdapter(
            @"SELECT * FROM [tblIMS_CompanyPerson] 
            WHERE [iId] IN (
                SELECT DISTINCT [iPId] FROM [tblIMS_Quarantine] WHERE [iCPId] = @iCPId);", con);
            // As on the sale side: the requester linked to the chosen seller is selected, but not
            // over the stored one while an invoice is being loaded.
            SqlDataAdapterSellerRequester.SelectCommand.Parameters.AddWithValue("@iCPId", drSeller["iId"]);
            SqlDataAdapterSellerRequester.Fill(sellerRequester);
            if (sellerRequester.Rows.Count > 0 && !FillingForm)
                for (int counter = 0; counter < myForeignDataset.Tables["Quarantine"].Rows.Count; counter++)
                    if ((int)myForeignDataset.Tables["Quarantine"].Rows[counter]["iId"] == (int)sellerRequester.Rows[0]["iId"])
                        comboBoxExRequesterBuy.SelectedIndex = counter;
        }

        private void comboBoxExRequesterBuy_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        //=========================================
        //  Invoice number: digits and Backspace only
        //=========================================
        private void TextBox_keyDown(object sender, KeyEventArgs e)
        {
            NumericEntered = (!e.Shift && e.KeyCode >= Keys.D0 && e.KeyCode <= Keys.D9)
                || (e.KeyCode >= Keys.NumPad0 && e.KeyCode <= Keys.NumPad9)
                || e.KeyCode == Keys.Back;
        }

        private void TextBox_keyPress(object sender, KeyPressEventArgs e)
        {
            // A character whose key KeyDown did not mark is kept out; the mark is used once.
            if (!NumericEntered)
                e.Handled = true;
            NumericEntered = false;
        }
    }
}
