using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace SynoTia
{
    public partial class FormSellFacture
    {
        //=========================================
        //  buttonXSellGridEdit_Click
        //=========================================
        private void buttonXSellGridEdit_Click(object sender, EventArgs e)
        {
            EditGridLines(dataGridViewXSell);
            RefreshSellGrid();
        }
        //=========================================
        //  buttonXRetGridEdit_Click
        //=========================================
        private void buttonXRetGridEdit_Click(object sender, EventArgs e)
        {
            EditGridLines(dataGridViewXReturn);
            RefreshRetGrid();
        }
        //=========================================
        //  EditGridLines: the product dialog edits the grid's lines; on Cancel the grid stays
        //=========================================
        private void EditGridLines(DataGridView grid)
        {
            List<object[]> lines = new List<object[]>();
            foreach (DataGridViewRow dgvr in grid.Rows)
            {
                object[] line = new object[dgvr.Cells.Count];
                for (int i = 0; i < line.Length; i++)
                {
                    line[i] = dgvr.Cells[i].Value;
                }
                lines.Add(line);
            }
            myFormInput.Lines = lines;
            // Shown without an owner: under Mono an owned form that outlives this one breaks when
            // it is finalized.
            if (myFormInput.ShowDialog() == DialogResult.OK)
            {
                grid.Rows.Clear();
                foreach (object[] line in myFormInput.Lines)
                {
                    grid.Rows.Add(line);
                }
            }
        }
        //=========================================
        //  RefreshSellGrid
        //=========================================
        private void RefreshSellGrid()
        {
            GridSums(dataGridViewXSell, out sellSum, out sellDisSum);
            RefreshTotals();
        }
        //=========================================
        //  RefreshRetGrid
        //=========================================
        private void RefreshRetGrid()
        {
            GridSums(dataGridViewXReturn, out retSum, out retDisSum);
            RefreshTotals();
        }
        //=========================================
        //  GridSums: count × price (cells 2, 3) and the line discounts (cell 4) of a grid
        //=========================================
        private void GridSums(DataGridView grid, out long sum, out long disSum)
        {
            decimal _sum = 0, _disSum = 0;
            foreach (DataGridViewRow dgvr in grid.Rows)
            {
                _sum += ToNumber(dgvr.Cells[2].Value) * ToNumber(dgvr.Cells[3].Value);
                _disSum += ToNumber(dgvr.Cells[4].Value);
            }
            sum = (long)_sum;
            disSum = (long)_disSum;
        }
        // An empty cell or box counts 0.
        private decimal ToNumber(object value)
        {
            decimal number;
            decimal.TryParse(Convert.ToString(value), out number);
            return number;
        }
        //=========================================
        //  textBoxXDiscount_TextChanged (all three discount boxes)
        //=========================================
        private void textBoxXDiscount_TextChanged(object sender, EventArgs e)
        {
            RefreshTotals();
        }
        //=========================================
        //  RefreshTotals
        //=========================================
        private void RefreshTotals()
        {
            // This also runs while FillingForm is set: a loaded invoice needs its amount and total
            // discount, and IsFactureExist puts the stored total in textBoxXTotal after the lines
            // and discounts.
            long amount = (sellSum - sellDisSum) - (retSum - retDisSum);
            long totalDiscount = (long)(ToNumber(textBoxXDiscount.Text) + ToNumber(textBoxXDiscount2.Text) + ToNumber(textBoxXDiscount3.Text));
            textBoxXAmount.Text = amount.ToString();
            textBoxXTotalDiscount.Text = totalDiscount.ToString();
            textBoxXTotal.Text = (amount - totalDiscount).ToString();
        }
        //=========================================
        //  CorrectEncoding: Arabic yeh and kaf made Persian
        //=========================================
        private string CorrectEncoding(string text)
        {
            return text.Replace('ي', 'ی').Replace('ك', 'ک');
        }
    }
}
