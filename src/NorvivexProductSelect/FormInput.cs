using System.Windows.Forms;

namespace NorvivexProductSelect.frm
{
    public class FormInput : Form
    {
        public FormInput(string con) { }
    }
}
