using System;
using System.Windows.Forms;

namespace SynoTia
{
    public partial class FormSellFacture
    {
        private void checkBoxXSell_CheckedChanged(object sender, EventArgs e) { }
        private void checkBoxXPre_CheckedChanged(object sender, EventArgs e) { }
        private void checkBoxXVirtual_CheckedChanged(object sender, EventArgs e) { }
        private void checkBoxXBuy_CheckedChanged(object sender, EventArgs e) { }
        private void buttonXFindCP_Click(object sender, EventArgs e) { }
        private void buttonXRefreshCP_Click(object sender, EventArgs e) { }
        private void buttonX1_Click(object sender, EventArgs e) { }
        private void buttonX2_Click(object sender, EventArgs e) { }
        private void comboBoxExPurchaserNameBuy_SelectedIndexChanged(object sender, EventArgs e) { }
        private void comboBoxExRequesterBuy_SelectedIndexChanged(object sender, EventArgs e) { }
        private void TextBox_keyDown(object sender, KeyEventArgs e) { }
        private void TextBox_keyPress(object sender, KeyPressEventArgs e) { }
    }
}
