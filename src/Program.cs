using System;
using System.Windows.Forms;

namespace SynoTia
{
    static class Program
    {
        //=========================================
        //  Main: SynoTia.exe <user id> <password>
        //=========================================
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            FormSellFacture form = new FormSellFacture(Properties.Settings.Default.NorvivexCoConnectionString, Convert.ToInt32(args[0]), args[1]);
            // A rejected sign-in closes the form inside its constructor.
            if (!form.IsDisposed)
                Application.Run(form);
        }
    }
}
