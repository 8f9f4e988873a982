// Stand-in for the FarsiLibrary library, written from what the project's callers use.
using System;
using System.Globalization;
using System.Windows.Forms;

namespace FarsiLibrary.Win.Controls
{
    /// <summary>
    /// A text box holding a date, shown and typed as a Persian (Solar Hijri) date yyyy/MM/dd in
    /// ASCII digits. Typed text that is a valid Persian date sets SelectedDateTime (at 00:00);
    /// other text leaves it as it was and is replaced by the selected date when focus leaves.
    /// </summary>
    public class FADatePicker : TextBox
    {
        private static readonly PersianCalendar Persian = new PersianCalendar();
        private DateTime selectedDateTime;
        private bool showingDate;

        public FADatePicker()
        {
            MaxLength = 10;
            SelectedDateTime = DateTime.Today;
        }

        public DateTime SelectedDateTime
        {
            get
            {
                return selectedDateTime;
            }
            set
            {
                selectedDateTime = value;
                ShowDate();
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            DateTime typed;
            if (!showingDate && TryParsePersian(Text, out typed) && typed != selectedDateTime.Date)
            {
                selectedDateTime = typed;
            }
            base.OnTextChanged(e);
        }

        protected override void OnLeave(EventArgs e)
        {
            ShowDate();
            base.OnLeave(e);
        }

        private void ShowDate()
        {
            showingDate = true;
            try
            {
                Text = FormatPersian(selectedDateTime);
            }
            finally
            {
                showingDate = false;
            }
        }

        private static string FormatPersian(DateTime date)
        {
            if (date < Persian.MinSupportedDateTime || date > Persian.MaxSupportedDateTime)
            {
                return string.Empty;
            }
            return string.Format(CultureInfo.InvariantCulture, "{0:0000}/{1:00}/{2:00}",
                Persian.GetYear(date), Persian.GetMonth(date), Persian.GetDayOfMonth(date));
        }

        private static bool TryParsePersian(string text, out DateTime date)
        {
            date = DateTime.MinValue;
            string[] parts = text.Trim().Split('/');
            int year, month, day;
            if (parts.Length != 3 || parts[0].Length != 4 || parts[1].Length > 2 || parts[2].Length > 2
                || !TryParseDigits(parts[0], out year) || !TryParseDigits(parts[1], out month)
                || !TryParseDigits(parts[2], out day))
            {
                return false;
            }
            try
            {
                if (day < 1 || day > Persian.GetDaysInMonth(year, month))
                {
                    return false;
                }
                date = Persian.ToDateTime(year, month, day, 0, 0, 0, 0);
                return true;
            }
            catch (ArgumentOutOfRangeException)
            {
                return false;
            }
        }

        // Accepts ASCII digits and also Persian or Arabic-Indic ones, as a Persian keyboard types them.
        private static bool TryParseDigits(string text, out int value)
        {
            value = 0;
            if (text.Length == 0)
            {
                return false;
            }
            foreach (char c in text)
            {
                if (!char.IsDigit(c))
                {
                    return false;
                }
                value = value * 10 + (int)char.GetNumericValue(c);
            }
            return true;
        }
    }
}
