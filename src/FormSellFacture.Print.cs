using System;

namespace SynoTia
{
    public partial class FormSellFacture
    {
        private void buttonXDelete_Click(object sender, EventArgs e) { }
        private void buttonXPrint_Click(object sender, EventArgs e) { }
    }
}
