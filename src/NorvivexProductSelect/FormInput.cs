/*
 * A modal dialog that edits a list of invoice lines held as rows of a read-only grid. Rows go in
 * and out only through Lines: setting it empties the entry boxes and loads each object[] as a row,
 * and getting it builds a fresh object[] from each row's cells. The constructor loads the product
 * list through the given connection string into the combo box. Add checks the entry boxes and
 * appends a row in the 14-cell order, and Remove drops the selected row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;

namespace NorvivexProductSelect.frm
{
    //=========================================
    //  FormInput: the list of invoice lines, edited by adding and removing lines
    //=========================================
    public class FormInput : Form
    {
        /// <summary>
        /// Bound to the product table, so it shows chName and SelectedValue gives the product's
        /// iId.
        /// </summary>
        ComboBox comboBoxProduct = new ComboBox();
        TextBox textBoxSerialNO = new TextBox();
        TextBox textBoxCount = new TextBox();
        TextBox textBoxPrice = new TextBox();
        TextBox textBoxDiscount = new TextBox();
        TextBox textBoxWarranty = new TextBox();
        TextBox textBoxComment = new TextBox();
        CheckBox checkBoxDamaged = new CheckBox();
        DataGridView dataGridViewLines = new DataGridView();

        public FormInput(string con)
        {
            Text = "اقلام فاکتور";
            RightToLeft = RightToLeft.Yes;
            Font = new Font("Tahoma", 8.25F);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(640, 390);

            DataTable products = new DataTable();
            // The products are sorted by name, so the drop-down lists them alphabetically.
            new SqlDataAdapter("SELECT [iId], [chName] FROM [tblIMS_GroupComponentProduct] ORDER BY [chName]", con).Fill(products);
            // DropDownList allows only listed products. If the query returns no products,
            // SelectedIndex stays -1 and Add refuses every line.
            comboBoxProduct.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxProduct.DisplayMember = "chName";
            comboBoxProduct.ValueMember = "iId";
            comboBoxProduct.DataSource = products;

            // Two columns of fields, each a label on the right of its box.
            AddField("کالا:", comboBoxProduct, 330, 12, 220);
            AddField("شمارۀ سریال:", textBoxSerialNO, 10, 12, 220);
            AddField("تعداد:", textBoxCount, 330, 40, 220);
            AddField("قیمت:", textBoxPrice, 10, 40, 220);
            AddField("تخفیف:", textBoxDiscount, 330, 68, 220);
            AddField("گارانتی:", textBoxWarranty, 10, 68, 220);
            // The comment box is 540 wide and spans both columns, so its label lands at 555,
            // beside the right column's labels.
            AddField("توضیحات:", textBoxComment, 10, 96, 540);
            checkBoxDamaged.Text = "معیوب";
            checkBoxDamaged.Location = new Point(550, 124);
            Controls.Add(checkBoxDamaged);

            Button buttonAdd = AddButton("افزودن", 550, 152);
            buttonAdd.Click += buttonAdd_Click;
            Button buttonRemove = AddButton("حذف", 460, 152);
            buttonRemove.Click += buttonRemove_Click;

            // The list shows the lines in the 14 cells of the invoice grids; the ids and the store
            // and shelf cells are kept hidden.
            string[] headers = { "نام کالا", "شمارۀ سریال", "تعداد", "قیمت", "تخفیف", "نام انبار", "قفسه", "معیوب", "گارانتی", "توضیحات", "StuffID", "HasSerial", "StoreID", "ShelfID" };
            foreach (string header in headers)
            {
                // Count grows with each Add, so the columns are named Column0 to Column13 in
                // header order, and Lines reads them by that position.
                dataGridViewLines.Columns.Add("Column" + dataGridViewLines.Columns.Count, header);
            }
            // Hidden cells still travel through Lines, so rows set by a caller keep their store
            // and shelf values even though this dialog never fills them.
            foreach (int hidden in new int[] { 5, 6, 10, 11, 12, 13 })
            {
                dataGridViewLines.Columns[hidden].Visible = false;
            }
            // No user editing, adding or deleting: rows change only through the Add and Remove
            // buttons and the Lines setter.
            dataGridViewLines.ReadOnly = true;
            dataGridViewLines.AllowUserToAddRows = false;
            dataGridViewLines.AllowUserToDeleteRows = false;
            // Full-row single selection makes CurrentRow the one line that Remove drops.
            dataGridViewLines.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dataGridViewLines.MultiSelect = false;
            dataGridViewLines.RowHeadersVisible = false;
            dataGridViewLines.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            dataGridViewLines.Location = new Point(10, 186);
            dataGridViewLines.Size = new Size(620, 150);
            Controls.Add(dataGridViewLines);

            Button buttonOK = AddButton("تایید", 550, 348);
            // These DialogResult values close a modal ShowDialog with OK or Cancel, and
            // CancelButton also maps the Esc key to Cancel.
            buttonOK.DialogResult = DialogResult.OK;
            Button buttonCancel = AddButton("انصراف", 460, 348);
            buttonCancel.DialogResult = DialogResult.Cancel;
            CancelButton = buttonCancel;
        }

        //=========================================
        //  Lines: the invoice lines, each an object[] in the grids' 14-cell order
        //=========================================
        public List<object[]> Lines
        {
            get
            {
                List<object[]> lines = new List<object[]>();
                // With AllowUserToAddRows off there is no new-row placeholder, so every row read
                // here is a real line.
                foreach (DataGridViewRow row in dataGridViewLines.Rows)
                {
                    // Each line gets one element per column, that is 14.
                    object[] line = new object[row.Cells.Count];
                    for (int i = 0; i < line.Length; i++)
                    {
                        // Cells hold the objects they were given: strings for lines added in this
                        // dialog, and whatever the caller passed for lines set through Lines.
                        line[i] = row.Cells[i].Value;
                    }
                    lines.Add(line);
                }
                return lines;
            }
            set
            {
                // The dialog is made once and opened again for each list, so it starts empty.
                foreach (Control control in Controls)
                {
                    // Only direct children of the form are visited, and only text boxes are
                    // cleared, so the combo box keeps its last product.
                    if (control is TextBox)
                    {
                        control.Text = "";
                    }
                }
                checkBoxDamaged.Checked = false;
                dataGridViewLines.Rows.Clear();
                foreach (object[] line in value)
                {
                    // Each array supplies the cell values in column order.
                    dataGridViewLines.Rows.Add(line);
                }
            }
        }

        private void AddField(string caption, Control box, int x, int y, int width)
        {
            Label label = new Label();
            label.Text = caption;
            // For x 330 and width 220 the box ends at 550, so the label starts at 555, five pixels
            // past it, and three pixels lower to line up with the box's text.
            label.Location = new Point(x + width + 5, y + 3);
            label.Size = new Size(80, 20);
            box.Location = new Point(x, y);
            box.Width = width;
            Controls.Add(label);
            Controls.Add(box);
        }

        private Button AddButton(string caption, int x, int y)
        {
            Button button = new Button();
            button.Text = caption;
            button.Location = new Point(x, y);
            button.Size = new Size(80, 26);
            Controls.Add(button);
            return button;
        }

        /// <summary>
        /// Appends one line from the entry boxes. The store, shelf and their id cells stay empty,
        /// StuffID is the product's iId as text, and HasSerial is "True" only when a serial number
        /// was typed.
        /// </summary>
        private void buttonAdd_Click(object sender, EventArgs e)
        {
            // The parsed numbers serve only as checks, and the grid keeps the typed text. For
            // example, a count of "2.5" fails int.TryParse and the line is refused, while a
            // discount of "" passes and "abc" fails.
            int count, price;
            long discount;
            // Count and price must be whole numbers (the invoice stores them as Int32); the
            // discount may be left empty.
            if (comboBoxProduct.SelectedIndex < 0 || !int.TryParse(textBoxCount.Text, out count) || !int.TryParse(textBoxPrice.Text, out price) || (textBoxDiscount.Text != "" && !long.TryParse(textBoxDiscount.Text, out discount)))
            {
                // RightAlign sets the message text flush right to suit the right-to-left form.
                MessageBox.Show("کالا، تعداد، قیمت و تخفیف را درست وارد کنید", "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, MessageBoxOptions.RightAlign);
                return;
            }
            // StuffDamaged, HasSerial and Discount are strings, as the invoice reads them back.
            dataGridViewLines.Rows.Add(comboBoxProduct.Text, textBoxSerialNO.Text, textBoxCount.Text, textBoxPrice.Text, textBoxDiscount.Text, "", "", checkBoxDamaged.Checked.ToString(), textBoxWarranty.Text, textBoxComment.Text, comboBoxProduct.SelectedValue.ToString(), (textBoxSerialNO.Text != "").ToString(), "", "");
        }

        private void buttonRemove_Click(object sender, EventArgs e)
        {
            // CurrentRow is null when the grid has no rows, so Remove on an empty list does
            // nothing.
            if (dataGridViewLines.CurrentRow != null)
            {
                dataGridViewLines.Rows.Remove(dataGridViewLines.CurrentRow);
            }
        }
    }
}
