/*
 * Checks voiding and printing of an invoice that Load writes straight into the database and then
 * opens by its number. The void test answers the confirmation through the driver's Reply, first
 * with No and then with Yes, and afterwards reads the row back. The print test starts a timer
 * before clicking print. While the modal preview is open, the timer finds it, renders its document
 * twice to count pages and dark pixels with Ink, and closes it. The Yes reply then sends the job
 * to the PDF printer, and the test polls for the PDF, renders it with pdftoppm and compares its
 * ink with the preview's.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace SynoTia.Tests
{
    // Void (ابطال) and print a loaded invoice.
    public class VoidPrintTests
    {
        /// <summary>
        /// The void question; it is shown once for each delete click.
        /// </summary>
        const string Ask = "آیا مایل به ابطال فاکتور هستید؟";

        // A sale stored straight into the database (two sale lines, one return line), then loaded
        // in the form by its number.
        static FormDriver Load(string number)
        {
            // Detail rows are deleted first, found through the header's FormID, because deleting
            // the header first would leave this subquery nothing to match; this lets the same
            // number be loaded again on every run.
            FormDriver.Scalar("DELETE FROM [tblSTORE_SellFacturesDetails] WHERE [ParentFactureID] IN (SELECT [FormID] FROM [tblSTORE_SellFacture] WHERE [FactureNO] = " + number + ")");
            FormDriver.Scalar("DELETE FROM [tblSTORE_SellFacture] WHERE [FactureNO] = " + number);
            // number goes into the SQL as a numeric literal, so it must be digits. The stored
            // total fits the lines below: 2 × 2500 + 1 × 900 = 5900, less the 500 discount, gives
            // 5400.
            FormDriver.Scalar("INSERT INTO [tblSTORE_SellFacture] ([FactureNO], [IsPre], [IsDone], [IsDeleted], [Title], [FormDate], [SellerName], [SellerTel], [RequesterID], [RequesterName], [PurchaserCPID], [Discount], [DiscountComment], [TotalPrice], [Comments], [DynamicCommentIDs]) "
                + "VALUES (" + number + ", 0, 0, 0, 'فاکتور فروش', '2024-03-20', 'شرکت نورویکس', '021-88880000', 1, 'علی ، رضایی', 3, '500', 'مشتری قدیمی', 5400, 'تحویل فوری', '1,3,')");
            // FormID is read back after the insert so that the detail rows can point to it.
            object id = FormDriver.Scalar("SELECT [FormID] FROM [tblSTORE_SellFacture] WHERE [FactureNO] = " + number);
            // The third line has a count of 0, is marked damaged and has a return count of 1.
            FormDriver.Scalar("INSERT INTO [tblSTORE_SellFacturesDetails] ([ParentFactureID], [HasSerial], [StuffID], [StuffSerialNO], [StuffName], [StuffCount], [StuffComments], [StuffDamaged], [StuffPrice], [StuffRetCount], [StuffDiscount], [StuffWarranty]) VALUES "
                + "(" + id + ", 1, 1, 'SN-1', 'مانیتور ۲۴ اینچ', 2, 'گارانتی', 0, 2500, 0, '0', 12), (" + id + ", 0, 3, '', 'ماوس', 1, '', 0, 900, 0, '0', 0), (" + id + ", 0, 2, '', 'صفحه کلید', 0, 'خراب', 1, 1000, 1, '0', 0)");
            FormDriver d = new FormDriver();
            d.Type("textBoxXFactureNO", number);
            d.Click("buttonXFactureNOSearch_Click");
            return d;
        }

        [Fact]
        public void VoidMarksTheLoadedInvoiceDeletedOnYesOnly()
        {
            using (FormDriver d = Load("7001"))
            {
                // With No, the row must stay undeleted and the delete button stays enabled.
                d.Reply = DialogResult.No;
                d.Click("buttonXDelete_Click");
                Assert.False(Convert.ToBoolean(FormDriver.Scalar("SELECT [IsDeleted] FROM [tblSTORE_SellFacture] WHERE [FactureNO] = 7001")));
                Assert.True(d.Get<Button>("buttonXDelete").Enabled);

                d.Reply = DialogResult.Yes;
                d.Click("buttonXDelete_Click");
                // Messages hold the question from both clicks, followed by the success message.
                Assert.Equal(new[] { Ask, Ask, "ابطال با موفقیت انجام شد" }, d.Messages);
                Assert.False(d.Get<Button>("buttonXDelete").Enabled);
                Assert.False(d.Get<Button>("buttonXSave").Enabled);
            }
            // This is read after the using block, once the driver has been disposed, so it shows
            // what was stored.
            Assert.True(Convert.ToBoolean(FormDriver.Scalar("SELECT [IsDeleted] FROM [tblSTORE_SellFacture] WHERE [FactureNO] = 7001")));
            // Only IsDeleted changes: the rest of the row is written back as it was read.
            Assert.Equal(5400m, Convert.ToDecimal(FormDriver.Scalar("SELECT [TotalPrice] FROM [tblSTORE_SellFacture] WHERE [FactureNO] = 7001")));
            Assert.Equal("1,3,", FormDriver.Scalar("SELECT [DynamicCommentIDs] FROM [tblSTORE_SellFacture] WHERE [FactureNO] = 7001"));
        }

        [Fact]
        public void PrintPreviewsOnePageThenPrintsItToThePdfPrinterOnYes()
        {
            // The PDF printer (cups-pdf) writes the jobs of the user into ~/PDF.
            DirectoryInfo folder = Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PDF"));
            // One second is taken off so that a PDF written in the same second as the click still
            // passes the later LastWriteTime > clicked test.
            DateTime clicked = DateTime.Now.AddSeconds(-1);
            using (FormDriver d = Load("7002"))
            {
                // Answers the preview: renders its document twice (as the preview and then the
                // printer do), keeps the page count and the ink of the first page, and closes it.
                int[] pageCount = new int[2], ink = null;
                // A Windows Forms timer ticks on the UI thread, so it runs inside the modal loop
                // of the preview dialog that the print click opens.
                Timer timer = new Timer { Interval = 200 };
                timer.Tick += (s, e) =>
                {
                    foreach (Form f in Application.OpenForms)
                    {
                        PrintPreviewDialog preview = f as PrintPreviewDialog;
                        if (preview == null)
                            continue;
                        // The timer is stopped before printing so that no second tick starts while
                        // the document is being rendered.
                        timer.Stop();
                        ink = new int[2];
                        for (int i = 0; i < 2; i++)
                        {
                            // A fresh PreviewPrintController in each round collects that round's
                            // pages as images instead of sending them to a printer.
                            PreviewPrintController controller = new PreviewPrintController();
                            preview.Document.PrintController = controller;
                            preview.Document.Print();
                            PreviewPageInfo[] pages = controller.GetPreviewPageInfo();
                            pageCount[i] = pages.Length;
                            ink[i] = Ink(new Bitmap(pages[0].Image));
                        }
                        preview.Close();
                        break;
                    }
                };
                timer.Start();
                d.Reply = DialogResult.Yes;
                d.Click("buttonXPrint_Click");
                timer.Dispose();

                // ink stays null unless the timer found a preview.
                Assert.NotNull(ink);
                Assert.Equal(new[] { 1, 1 }, pageCount);
                Assert.True(ink[0] > 2000, "blank page: " + ink[0]);
                // Equal ink from the two renderings shows that printing the document a second time
                // draws the same page.
                Assert.Equal(ink[0], ink[1]);
                Assert.Equal(new[] { "آیا مایل به چاپ فاکتور هستید؟" }, d.Messages);

                // cups-pdf writes the job a little later. Its page at 80 dpi holds about 0.7 of the
                // ink of the preview (100 dpi); with the table's lines only it holds under 0.5.
                int pdfInk = 0;
                // Polls at most 40 times, 500 ms apart, so for about 20 seconds, and stops at the
                // first nonzero ink.
                for (int i = 0; i < 40 && pdfInk == 0; i++)
                {
                    System.Threading.Thread.Sleep(500);
                    // The newest PDF written after the click is taken.
                    FileInfo pdf = folder.GetFiles("*.pdf").Where(f => f.LastWriteTime > clicked).OrderBy(f => f.LastWriteTime).LastOrDefault();
                    if (pdf == null)
                        continue;
                    // With -singlefile, pdftoppm renders only the first page and writes it to
                    // /tmp/synotia-print.png without a page-number suffix.
                    Process.Start("pdftoppm", "-png -r 80 -singlefile \"" + pdf.FullName + "\" /tmp/synotia-print").WaitForExit();
                    if (File.Exists("/tmp/synotia-print.png"))
                        using (Bitmap page = new Bitmap("/tmp/synotia-print.png"))
                            pdfInk = Ink(page);
                    // The PNG is deleted in each round so that a later round cannot read an old
                    // one.
                    File.Delete("/tmp/synotia-print.png");
                }
                // The threshold uses integer arithmetic: with a preview ink of 4000, 4000 * 3 / 5
                // = 2400, which lies between the 0.5 and 0.7 ratios named above.
                Assert.True(pdfInk > ink[0] * 3 / 5, "pdf ink: " + pdfInk + ", preview ink: " + ink[0]);
            }
        }

        // The dark pixels of a page (every second row and column).
        static int Ink(Bitmap page)
        {
            // Sampling every second row and column looks at about a quarter of the pixels: an 800
            // × 1000 page gives 400 × 500 = 200000 samples. A pixel counts when its HSL brightness
            // is under 0.9.
            int count = 0;
            for (int y = 0; y < page.Height; y += 2)
                for (int x = 0; x < page.Width; x += 2)
                    if (page.GetPixel(x, y).GetBrightness() < 0.9f)
                        count++;
            return count;
        }
    }
}
