// Stand-in for the FarsiLibrary library, written from what the project's callers use.
using System.Globalization;
using System.Windows.Forms;

namespace FarsiLibrary.Win.Controls
{
    /// <summary>Holds the calendar and culture settings the form assigns; draws nothing.</summary>
    public class FAMonthView : Control
    {
        public Calendar DefaultCalendar { get; set; } = CultureInfo.CurrentCulture.Calendar;

        public CultureInfo DefaultCulture { get; set; } = CultureInfo.CurrentCulture;

        public PersianCalendar PersianCalendar { get; } = new PersianCalendar();

        public CultureInfo PersianCulture { get; } = new CultureInfo("fa-IR");
    }
}
