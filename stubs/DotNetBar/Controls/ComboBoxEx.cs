// Stand-in for the DevComponents DotNetBar library, written from what the project's callers use.
using System.Windows.Forms;

namespace DevComponents.DotNetBar.Controls
{
    /// <summary>
    /// A combo box that draws its own items when DrawMode is owner-drawn, as the form sets it so
    /// without handling DrawItem.
    /// </summary>
    public class ComboBoxEx : ComboBox
    {
        // A bound list shows its current row, as Windows Forms does; Mono's combo box loses it
        // when the list behind it is reset (the seller's phones after the seller is read).
        protected override void OnBindingContextChanged(System.EventArgs e)
        {
            base.OnBindingContextChanged(e);
            if (DataManager != null)
            {
                DataManager.ItemChanged += delegate
                {
                    if (SelectedIndex == -1 && DataManager.Position >= 0 && DataManager.Position < Items.Count)
                        SelectedIndex = DataManager.Position;
                };
            }
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index >= 0 && e.Index < Items.Count)
            {
                TextFormatFlags flags = TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix;
                if (RightToLeft == RightToLeft.Yes)
                {
                    flags |= TextFormatFlags.Right | TextFormatFlags.RightToLeft;
                }
                TextRenderer.DrawText(e.Graphics, GetItemText(Items[e.Index]), e.Font, e.Bounds, e.ForeColor, flags);
            }
            e.DrawFocusRectangle();
            base.OnDrawItem(e);
        }
    }
}
