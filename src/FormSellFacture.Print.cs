/*
 * Cancels the loaded invoice and prints it. The cancel reads the stored row by thisFormID inside a
 * transaction, sets its IsDeleted flag, runs an update built from that row and commits, or rolls
 * back and reports the error. Printing builds a PrintDocument, shows it in a modal preview and, on
 * Yes, sends it to the printer. Each page is drawn on a bitmap by DrawFacturePage, which lays out
 * the header, the sell lines and then the return lines through DrawPrintRow, and the footer. The
 * field printLineIndex is the state shared between pages: BeginPrint resets it, and each page
 * resumes from it.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using Evrirel;
using Norvivex_Developers;

namespace SynoTia
{
    public partial class FormSellFacture
    {
        // The next grid line to print; it starts again at 0 for every print (preview and printer).
        int printLineIndex;

        //=========================================
        //  buttonXDelete_Click
        //=========================================
        private void buttonXDelete_Click(object sender, EventArgs e)
        {
            // Only Yes goes on to the cancel; No returns before any connection is opened.
            DialogResult result = MessageBox.Show("آیا مایل به ابطال فاکتور هستید؟", "", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, MessageBoxOptions.RightAlign);
            if (result != DialogResult.Yes)
                return;
            // The connection is opened here and closed at the end on both the commit and the
            // rollback path.
            SqlConnection myApConnection = new SqlConnection(SynoTia.Properties.Settings.Default.NorvivexCoConnectionString);
            myApConnection.Open();
            SqlTransaction myTransaction = myApConnection.BeginTransaction();
            // The read and the update both go through myCommand, so both run inside myTransaction.
            SqlCommand myCommand = myApConnection.CreateCommand();
            myCommand.Transaction = myTransaction;
            try
            {
                // The stored row is read again by FormID, as rowUpdate does, so only IsDeleted
                // changes.
                NorvivexCoDataSet.tblSTORE_SellFactureDataTable _FactureRow = new NorvivexCoDataSet.tblSTORE_SellFactureDataTable();
                // The row is read by thisFormID, the key of the invoice loaded in the form.
                myCommand.CommandText = "SELECT * FROM [tblSTORE_SellFacture] WHERE [FormID] = @FormID";
                myCommand.Parameters.AddWithValue("@FormID", thisFormID);
                new SqlDataAdapter(myCommand).Fill(_FactureRow);

                // If no row has that FormID, Rows[0] throws and the catch below rolls back and
                // shows the message.
                NorvivexCoDataSet.tblSTORE_SellFactureRow deletedRow = (NorvivexCoDataSet.tblSTORE_SellFactureRow)_FactureRow.Rows[0];
                // The invoice is marked rather than removed, and the other columns keep the values
                // just read.
                deletedRow.IsDeleted = true;
                // The command built from the changed row is handed, with myCommand and its
                // transaction, to ExecuteTCommand.
                SqlCommand _SendCommand = GenerateSQL.CreateUpdateCommand(deletedRow);
                CommonCommands.ExecuteTCommand(myCommand, _SendCommand);
                // The commit is reached only when the read and the update ran without throwing.
                myTransaction.Commit();
                MessageBox.Show("ابطال با موفقیت انجام شد", "Success", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.RightAlign);
                // Once cancelled, the invoice can be neither cancelled again nor saved from this
                // form.
                buttonXDelete.Enabled = false;
                buttonXSave.Enabled = false;
            }
            catch (Exception ee)
            {
                // Any exception from the read, the cast or the update lands here; the rollback
                // undoes what ran inside the transaction.
                myTransaction.Rollback();
                MessageBox.Show("ابطال انجام نشد\n" + ee.Message, "Rollback", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, MessageBoxOptions.RightAlign);
            }
            myApConnection.Close();
        }

        //=========================================
        //  buttonXPrint_Click
        //=========================================
        private void buttonXPrint_Click(object sender, EventArgs e)
        {
            // The invoice is shown in a preview first; then, on Yes, it goes to the default printer
            // (the preview's own print button does nothing under Mono).
            PrintDocument printDocumentFacture = new PrintDocument();
            // BeginPrint fires for the preview's rendering and again for the real print. Without
            // this reset the printer job would start where the preview stopped, past the last
            // line, and print only the footer.
            printDocumentFacture.BeginPrint += delegate { printLineIndex = 0; };
            printDocumentFacture.PrintPage += printDocumentFacture_PrintPage;
            PrintPreviewDialog printPreviewDialogFacture = new PrintPreviewDialog();
            printPreviewDialogFacture.Document = printDocumentFacture;
            // The preview is modal. The dialog is disposed once it closes, but the document lives
            // on for the printer.
            printPreviewDialogFacture.ShowDialog();
            printPreviewDialogFacture.Dispose();
            DialogResult result = MessageBox.Show("آیا مایل به چاپ فاکتور هستید؟", "", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, MessageBoxOptions.RightAlign);
            if (result == DialogResult.Yes)
            {
                // Mono's preview leaves its own (preview) controller on the document.
                printDocumentFacture.PrintController = new StandardPrintController();
                // Print raises BeginPrint and then PrintPage once per page until HasMorePages is
                // false.
                printDocumentFacture.Print();
            }
            // The document is disposed whether or not it was printed.
            printDocumentFacture.Dispose();
        }

        //=========================================
        //  printDocumentFacture_PrintPage
        //=========================================
        private void printDocumentFacture_PrintPage(object sender, PrintPageEventArgs e)
        {
            // The page is drawn on a white bitmap of 200 pixels an inch, then laid over the whole
            // page (Mono's printer graphics put the text off from the lines and boxes). The bitmap
            // is told 100 dpi and drawn on scaled by 2, so the drawing keeps its 1/100 inch and
            // fonts in points (Mono's libgdiplus ignores PageScale).
            Bitmap page = new Bitmap(e.PageBounds.Width * 2, e.PageBounds.Height * 2);
            // For example, an A4 PageBounds of 827 x 1169 hundredths gives a 1654 x 2338 bitmap.
            // Told 100 dpi and scaled by 2, a point drawn at 100 (one inch) lands on pixel 200.
            page.SetResolution(100, 100);
            Graphics g = Graphics.FromImage(page);
            g.Clear(Color.White);
            g.ScaleTransform(2, 2);
            // DrawFacturePage advances printLineIndex, so the next PrintPage call continues where
            // this page stopped.
            e.HasMorePages = DrawFacturePage(g, e.MarginBounds);
            g.Dispose();
            // The whole bitmap is squeezed into PageBounds, so its 1654 pixels fill the page's 827
            // hundredths of an inch.
            e.Graphics.DrawImage(page, e.PageBounds);
            page.Dispose();
        }

        // Draws one page within marginBounds; returns whether more pages follow.
        private bool DrawFacturePage(Graphics g, Rectangle marginBounds)
        {
            // Sizes are in points, which the 100 dpi bitmap keeps true to the page.
            Font font = new Font("Tahoma", 9);
            Font boldFont = new Font("Tahoma", 9, FontStyle.Bold);
            StringFormat rtl = new StringFormat(StringFormatFlags.DirectionRightToLeft);
            StringFormat center = new StringFormat(StringFormatFlags.DirectionRightToLeft);
            center.Alignment = StringAlignment.Center;
            float left = marginBounds.Left, right = marginBounds.Right, width = marginBounds.Width;
            // Content stops one font line above the bottom margin.
            float bottom = marginBounds.Bottom - font.GetHeight(g);
            // Each table row is the font height plus 3 hundredths of an inch.
            float lineHeight = font.GetHeight(g) + 3;
            float y = marginBounds.Top;

            // The four type boxes keep one checked and give the form its type's title.
            bool sellSide = !checkBoxXBuy.Checked;
            // The title is the form's text, which the type check boxes set to the checked type's
            // name.
            string title = this.Text;

            // Sell lines and then return lines; both grids hold name, serial, count, price,
            // discount in cells 0-4 and the comment in cell 9.
            List<DataGridViewRow> rows = new List<DataGridViewRow>();
            // Sell rows come first, so an index below the sell count is a sell line, and the first
            // return line's index equals that count.
            foreach (DataGridViewRow dgvr in dataGridViewXSell.Rows)
                rows.Add(dgvr);
            foreach (DataGridViewRow dgvr in dataGridViewXReturn.Rows)
                rows.Add(dgvr);
            string[] captions = { "نام کالا", "سریال", "تعداد", "فی", "تخفیف", "توضیحات" };
            // The fractions of the margin width add up to 1.0, so the six cells fill the row
            // exactly; with a width of 650 the name cell is 182 wide.
            float[] widths = { 0.28f, 0.16f, 0.08f, 0.14f, 0.1f, 0.24f };

            //-----------------
            // header (first page)
            //-----------------
            if (printLineIndex == 0)
            {
                // The header is drawn while no line has been printed yet, in a 14-point bold title
                // box 30 high.
                g.DrawString(title, new Font("Tahoma", 14, FontStyle.Bold), Brushes.Black, new RectangleF(left, y, width, 30), center);
                y += 32;
                g.DrawString("شماره: " + textBoxXFactureNO.Text, font, Brushes.Black, new RectangleF(left, y, width, lineHeight), rtl);
                // Number and date share one row: the number aligns to the right of the full width,
                // and the date to the right of the left third.
                g.DrawString("تاریخ: " + faDatePickerDate.Text, font, Brushes.Black, new RectangleF(left, y, width / 3, lineHeight), rtl);
                y += lineHeight * 1.5f;

                List<string> party = new List<string>();
                // The sale side lists seller, purchaser and requester from the sale panel; the
                // purchase side lists only seller and requester from the purchase panel.
                if (sellSide)
                {
                    // The logo takes 80 x 65 at the left, which is why the party text starts 90
                    // further in.
                    if (pictureBoxSellerLogo.Image != null)
                        g.DrawImage(pictureBoxSellerLogo.Image, left, y, 80, 65);
                    party.Add("فروشنده: " + comboBoxExSellerName.Text);
                    party.Add("نشانی: " + labelXSellerAddress.Text);
                    party.Add("تلفن: " + comboBoxExSellerTel.Text);
                    party.Add("خریدار: " + comboBoxExPurchaserName.Text);
                    party.Add("نشانی: " + labelXPurchaserAddress.Text);
                    party.Add("تلفن: " + labelXPurchaserTel.Text);
                    party.Add("درخواست کننده: " + comboBoxExRequester.Text);
                }
                else
                {
                    party.Add("فروشنده: " + comboBoxExSellerBuy.Text);
                    party.Add("نشانی: " + labelXAddressSell.Text);
                    party.Add("تلفن: " + labelXSellerTel.Text);
                    party.Add("درخواست کننده: " + comboBoxExRequesterBuy.Text);
                }
                foreach (string s in party)
                {
                    g.DrawString(s, font, Brushes.Black, new RectangleF(left + 90, y, width - 90, lineHeight), rtl);
                    y += lineHeight;
                }
                y += lineHeight / 2;
            }

            //-----------------
            // lines: a caption row on each page and where the return lines start
            //-----------------
            bool needCaption = true;
            // needCaption is local and true on every call, so each page opens its lines with a
            // caption row.
            while (printLineIndex < rows.Count)
            {
                // With no sell lines this is true at index 0; with no return lines it is never
                // true, because the loop ends first.
                bool returnStarts = printLineIndex == dataGridViewXSell.Rows.Count;
                if (returnStarts || needCaption)
                {
                    // A caption needs room for itself, a possible return title and one line.
                    // Otherwise the page ends without advancing printLineIndex, and the next page
                    // draws the title and caption again before that line.
                    if (y + lineHeight * 3 > bottom)
                    {
                        return true;
                    }
                    if (returnStarts)
                    {
                        g.DrawString("کالاهای برگشتی", boldFont, Brushes.Black, new RectangleF(left, y, width, lineHeight), rtl);
                        y += lineHeight;
                    }
                    DrawPrintRow(g, captions, widths, boldFont, rtl, right, width, y, lineHeight);
                    y += lineHeight;
                    needCaption = false;
                }
                // A line that does not fit goes to the next page, where the caption is drawn above
                // it first.
                if (y + lineHeight > bottom)
                {
                    return true;
                }
                DataGridViewRow r = rows[printLineIndex];
                // Cells 0 to 4 and 9 give the six columns; an empty cell's null becomes "" through
                // Convert.ToString.
                string[] cells = { Convert.ToString(r.Cells[0].Value), Convert.ToString(r.Cells[1].Value), Convert.ToString(r.Cells[2].Value), Convert.ToString(r.Cells[3].Value), Convert.ToString(r.Cells[4].Value), Convert.ToString(r.Cells[9].Value) };
                DrawPrintRow(g, cells, widths, font, rtl, right, width, y, lineHeight);
                y += lineHeight;
                // The index is advanced only after drawing, so a page break resumes at the first
                // undrawn line.
                printLineIndex++;
            }
            y += lineHeight / 2;

            //-----------------
            // sums, discounts and comments (on the next page when they do not fit)
            //-----------------
            List<string> foot = new List<string>();
            // The footer uses the form's totals as they stand, as RefreshTotals last wrote them,
            // not sums computed here.
            foot.Add("مبلغ: " + textBoxXAmount.Text);
            // An empty discount box gets no footer line.
            if (textBoxXDiscount.Text != "")
                foot.Add("تخفیف: " + textBoxXDiscount.Text + "   " + textBoxXDiscountComment.Text);
            if (textBoxXDiscount2.Text != "")
                foot.Add("تخفیف ۲: " + textBoxXDiscount2.Text + "   " + textBoxXDiscountComment2.Text);
            if (textBoxXDiscount3.Text != "")
                foot.Add("تخفیف ۳: " + textBoxXDiscount3.Text + "   " + textBoxXDiscountComment3.Text);
            foot.Add("جمع تخفیف: " + textBoxXTotalDiscount.Text);
            foot.Add("مبلغ کل: " + textBoxXTotal.Text);
            // The printable comments belong to the sell-side invoices, as in the save.
            if (sellSide)
                foreach (object o in checkedListBoxDynamicComments.CheckedItems)
                    foot.Add("• " + o);
            string comments = "توضیحات: " + textBoxXComments.Text;
            // The comments wrap at the page width, and their measured height is used both for the
            // fit test and for the box they are drawn in.
            float commentsHeight = g.MeasureString(comments, font, (int)width, rtl).Height;
            // When the footer does not fit, the page ends. The next page has printLineIndex equal
            // to the line count, not 0, so it draws no header and no lines, only the footer.
            if (y + foot.Count * lineHeight + commentsHeight > bottom && y > marginBounds.Top)
            {
                return true;
            }
            foreach (string s in foot)
            {
                // Only the grand total line is bold.
                g.DrawString(s, s.StartsWith("مبلغ کل") ? boldFont : font, Brushes.Black, new RectangleF(left, y, width, lineHeight), rtl);
                y += lineHeight;
            }
            g.DrawString(comments, font, Brushes.Black, new RectangleF(left, y, width, commentsHeight), rtl);
            // The version line is drawn at marginBounds.Bottom, below the area the content stops
            // at.
            g.DrawString(strVersion, new Font("Tahoma", 7), Brushes.Gray, new RectangleF(left, marginBounds.Bottom, width, lineHeight), center);
            // False ends the print job.
            return false;
        }

        // One row of the lines table, its cells laid from the right edge.
        private void DrawPrintRow(Graphics g, string[] cells, float[] widths, Font font, StringFormat rtl, float right, float width, float y, float lineHeight)
        {
            // The first cell sits at the right edge and each next one to its left: with right 800
            // and width 650, the name cell runs from 618 to 800 and the serial cell from 514 to
            // 618.
            float x = right;
            for (int i = 0; i < cells.Length; i++)
            {
                // Each cell is outlined in gray and its text drawn right to left inside the same
                // rectangle, so long text is clipped to the cell.
                RectangleF cell = new RectangleF(x - widths[i] * width, y, widths[i] * width, lineHeight);
                g.DrawRectangle(Pens.Gray, cell.X, cell.Y, cell.Width, cell.Height);
                g.DrawString(cells[i], font, Brushes.Black, cell, rtl);
                x -= widths[i] * width;
            }
        }
    }
}
