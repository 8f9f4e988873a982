// Stand-in for the DevComponents DotNetBar library, written from what the project's callers use.
using System;
using System.Windows.Forms;

namespace DevComponents.DotNetBar.Controls
{
    /// <summary>
    /// A check box. With the RadioButton style it acts as a radio button among the sibling
    /// CheckBoxX controls of the same style: checking it unchecks them, and clicking it while
    /// checked leaves it checked.
    /// </summary>
    public class CheckBoxX : CheckBox
    {
        public eCheckBoxStyle CheckBoxStyle { get; set; }

        private bool IsRadio
        {
            get
            {
                return CheckBoxStyle == eCheckBoxStyle.RadioButton;
            }
        }

        protected override void OnCheckedChanged(EventArgs e)
        {
            if (IsRadio && Checked && Parent != null)
            {
                foreach (Control sibling in Parent.Controls)
                {
                    CheckBoxX other = sibling as CheckBoxX;
                    if (other != null && other != this && other.IsRadio && other.Checked)
                    {
                        other.Checked = false;
                    }
                }
            }
            base.OnCheckedChanged(e);
        }

        protected override void OnClick(EventArgs e)
        {
            if (IsRadio && Checked && AutoCheck)
            {
                // The base class toggles the check on a click; a checked radio must stay checked.
                AutoCheck = false;
                try
                {
                    base.OnClick(e);
                }
                finally
                {
                    AutoCheck = true;
                }
            }
            else
            {
                base.OnClick(e);
            }
        }
    }
}
