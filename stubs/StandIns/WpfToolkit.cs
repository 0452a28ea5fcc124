// Stand-in for the Xceed WPF toolkit (not served by the package registry here): the two
// controls the screens place, DecimalUpDown and DateTimePicker, as plain text boxes whose text
// and value follow each other. It is not the toolkit: no spinner buttons, no calendar popup.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    /// <summary>The screens only use Custom: the date is shown in FormatString.</summary>
    public enum DateTimeFormat
    {
        Custom
    }

    /// <summary>Text box holding a decimal; typing a number sets Value, setting Value shows it.</summary>
    public class DecimalUpDown : TextBox
    {
        private decimal? _value;

        public decimal? Minimum { get; set; }
        public string FormatString { get; set; } = "";

        public event RoutedPropertyChangedEventHandler<object> ValueChanged;

        public decimal? Value
        {
            get { return _value; }
            set
            {
                if (value.HasValue && Minimum.HasValue && value < Minimum) value = Minimum;
                if (_value == value) return;
                var old = _value;
                _value = value;
                Text = value.HasValue ? value.Value.ToString(FormatString, CultureInfo.CurrentCulture) : "";
                ValueChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<object>(old, value));
            }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            decimal parsed;
            Value = decimal.TryParse(Text, NumberStyles.Number, CultureInfo.CurrentCulture, out parsed) ? parsed : (decimal?)null;
        }
    }

    /// <summary>Text box holding a date shown in FormatString; text in that format sets Value.</summary>
    public class DateTimePicker : TextBox
    {
        private DateTime? _value;

        public DateTimeFormat Format { get; set; } = DateTimeFormat.Custom;
        public string FormatString { get; set; } = "";

        public event RoutedPropertyChangedEventHandler<object> ValueChanged;

        public DateTime? Value
        {
            get { return _value; }
            set
            {
                if (_value == value) return;
                var old = _value;
                _value = value;
                Text = value.HasValue ? value.Value.ToString(FormatString, CultureInfo.InvariantCulture) : "";
                ValueChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<object>(old, value));
            }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            DateTime parsed;
            if (DateTime.TryParseExact(Text, FormatString, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed)) Value = parsed;
            else if (Text == "") Value = null;
        }
    }
}
