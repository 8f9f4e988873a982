// Stand-in for the DevComponents DotNetBar library, written from what the project's callers use.
using System.Windows.Forms;

namespace DevComponents.DotNetBar.Controls
{
    public class DataGridViewX : DataGridView
    {
    }
}
