/*
 * Drives the product dialog that the sale and return grids' edit buttons open, and checks the rows
 * it hands back and the sums the form works out from them. Clicking an edit button shows the
 * dialog modally and blocks until it closes, so OnDialog is armed first: its timer ticks inside
 * the dialog's loop, acts on the dialog once, then closes it with the confirm or cancel button.
 * AddLine finds the dialog's controls by type and order, so it depends on that layout.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using NorvivexProductSelect.frm;
using Xunit;

namespace SynoTia.Tests
{
    public class LinesTests
    {
        // Answers the product dialog when it next opens: runs answer on it, then clicks the button
        // captioned close (تایید or انصراف).
        static void OnDialog(Action<FormInput> answer, string close)
        {
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // Only a visible FormInput counts, so a hidden instance is skipped until the
                // dialog is shown.
                FormInput dialog = Application.OpenForms.Cast().OfType<FormInput>().FirstOrDefault(f => f.Visible);
                if (dialog == null)
                    return;
                // Disposing the timer on the tick that finds the dialog stops further ticks, so
                // each OnDialog answers one opening only.
                timer.Dispose();
                answer(dialog);
                Button(dialog, close).PerformClick();
            };
            timer.Start();
        }

        static Button Button(Form dialog, string text)
        {
            // First throws when no button has that caption, which fails the test instead of
            // clicking something else.
            return dialog.Controls.OfType<Button>().First(b => b.Text == text);
        }

        // Fills the dialog's boxes (serial, count, price, discount, warranty, comment) and adds the line.
        static void AddLine(FormInput dialog, string product, bool damaged, params string[] boxes)
        {
            ComboBox combo = dialog.Controls.OfType<ComboBox>().First();
            // FindStringExact gives -1 for an unknown product, which leaves nothing selected.
            combo.SelectedIndex = combo.FindStringExact(product);
            TextBox[] textBoxes = dialog.Controls.OfType<TextBox>().ToArray();
            // Text boxes are filled in control order from boxes; any left over are cleared, so
            // values from the previous line don't carry over.
            for (int i = 0; i < textBoxes.Length; i++)
                textBoxes[i].Text = i < boxes.Length ? boxes[i] : "";
            dialog.Controls.OfType<CheckBox>().First().Checked = damaged;
            Button(dialog, "افزودن").PerformClick();
        }

        static void AddSaleAndReturnLines(FormDriver d)
        {
            OnDialog(f =>
            {
                // Two sale lines in one dialog session: 2 × 150000 less 10000 with a serial,
                // warranty and comment, and a damaged 1 × 4000000 less 200000.
                AddLine(f, "صفحه کلید", false, "SN-1", "2", "150000", "10000", "12", "اول");
                AddLine(f, "مانیتور ۲۴ اینچ", true, "", "1", "4000000", "200000");
            }, "تایید");
            d.Click("buttonXSellGridEdit_Click");
            // One return line of 1 × 300000 less 5000.
            OnDialog(f => AddLine(f, "ماوس", false, "", "1", "300000", "5000"), "تایید");
            d.Click("buttonXRetGridEdit_Click");
        }

        static object[] Cells(DataGridViewRow row)
        {
            return row.Cells.Cast<DataGridViewCell>().Select(c => c.Value).ToArray();
        }

        [Fact]
        public void DialogAddsSaleAndReturnLinesInTheGridsOrder()
        {
            using (FormDriver d = new FormDriver())
            {
                // A line without a count is refused.
                OnDialog(f => AddLine(f, "ماوس", false, "", "", "1000"), "تایید");
                d.Click("buttonXSellGridEdit_Click");
                Assert.Equal(new[] { "کالا، تعداد، قیمت و تخفیف را درست وارد کنید" }, d.Messages);
                Assert.Empty(d.Get<DataGridView>("dataGridViewXSell").Rows);
                d.Messages.Clear();

                AddSaleAndReturnLines(d);
                DataGridView sell = d.Get<DataGridView>("dataGridViewXSell");
                Assert.Equal(2, sell.Rows.Count);
                // Dialog values sit in fixed cells (serial 1, count 2, price 3, discount 4,
                // damaged 7, warranty 8, comment 9), and the rows keep the order they were added
                // in.
                Assert.Equal(new object[] { "صفحه کلید", "SN-1", "2", "150000", "10000", "", "", "False", "12", "اول", "2", "True", "", "" }, Cells(sell.Rows[0]));
                Assert.Equal(new object[] { "مانیتور ۲۴ اینچ", "", "1", "4000000", "200000", "", "", "True", "", "", "1", "False", "", "" }, Cells(sell.Rows[1]));
                Assert.Equal(new object[] { "ماوس", "", "1", "300000", "5000", "", "", "False", "", "", "3", "False", "", "" }, Cells(d.Get<DataGridView>("dataGridViewXReturn").Rows[0]));
                // Showing the lines raised no DataError dialog.
                Assert.Empty(d.Messages);
                // 3795000 = (4300000 − 210000) − (300000 − 5000): sales less their discounts,
                // minus returns less theirs.
                Assert.Equal("3795000", d.Get<TextBox>("textBoxXAmount").Text);
            }
        }

        [Fact]
        public void RemovedLineLeavesTheGridAndCancelKeepsIt()
        {
            using (FormDriver d = new FormDriver())
            {
                AddSaleAndReturnLines(d);
                DataGridView sell = d.Get<DataGridView>("dataGridViewXSell");
                Action<FormInput> removeFirst = f =>
                {
                    DataGridView lines = f.Controls.OfType<DataGridView>().First();
                    // Selects the dialog's first line, the two-count sale line, and deletes it.
                    lines.CurrentCell = lines.Rows[0].Cells[0];
                    Button(f, "حذف").PerformClick();
                };
                OnDialog(removeFirst, "تایید");
                d.Click("buttonXSellGridEdit_Click");
                Assert.Equal(new[] { "مانیتور ۲۴ اینچ" }, sell.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value));
                // 3505000 = (4000000 − 200000) − (300000 − 5000) once that line is gone.
                Assert.Equal("3505000", d.Get<TextBox>("textBoxXAmount").Text);

                // Cancel discards the removal, so the grid and the amount stay as they were.
                OnDialog(removeFirst, "انصراف");
                d.Click("buttonXSellGridEdit_Click");
                Assert.Single(sell.Rows);
                Assert.Equal("3505000", d.Get<TextBox>("textBoxXAmount").Text);
            }
        }

        [Fact]
        public void SumsTakeReturnsAndAllDiscounts()
        {
            using (FormDriver d = new FormDriver())
            {
                AddSaleAndReturnLines(d);
                Assert.Equal(new long[] { 4300000, 210000, 300000, 5000 }, new[] { "sellSum", "sellDisSum", "retSum", "retDisSum" }.Select(f => d.Get<long>(f)));
                d.Type("textBoxXDiscount", "100000");
                d.Type("textBoxXDiscount3", "5000");
                // The total discount adds textBoxXDiscount and textBoxXDiscount3: 100000 + 5000.
                Assert.Equal("105000", d.Get<TextBox>("textBoxXTotalDiscount").Text);
                d.Type("textBoxXDiscount2", "20000");
                // textBoxXDiscount2 adds to the total discount (125000) but not to the amount, and
                // the total is amount minus total discount: 3795000 − 125000 = 3670000.
                Assert.Equal("3795000", d.Get<TextBox>("textBoxXAmount").Text);
                Assert.Equal("125000", d.Get<TextBox>("textBoxXTotalDiscount").Text);
                Assert.Equal("3670000", d.Get<TextBox>("textBoxXTotal").Text);
            }
        }
    }
}
