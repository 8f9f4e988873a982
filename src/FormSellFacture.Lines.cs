using System;

namespace SynoTia
{
    public partial class FormSellFacture
    {
        private void buttonXSellGridEdit_Click(object sender, EventArgs e) { }
        private void buttonXRetGridEdit_Click(object sender, EventArgs e) { }
        private void RefreshSellGrid() { }
        private void RefreshRetGrid() { }
        private void textBoxXDiscount_TextChanged(object sender, EventArgs e) { }
        private string CorrectEncoding(string text) { return text; }
    }
}
