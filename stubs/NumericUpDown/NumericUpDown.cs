// Stand-in for the third-party NumericUpDown WPF control (assembly NumericUpDown, namespace
// ControlLib): a TextBox with up and down buttons, with only the members that DCSMP's controls use.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace ControlLib
{
    public class ValueChangedEventArgs : EventArgs
    {
    }

    public delegate void ValueChangedEventHandler(object sender, ValueChangedEventArgs e);

    /// <summary>
    /// Value stays within MinValue..MaxValue; the text shows it with DecimalPlaces decimals and
    /// ThousandSeparator between thousands, and typed text is read back when Enter is pressed or
    /// the box loses focus.
    /// </summary>
    public class NumericUpDown : UserControl
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(double), typeof(NumericUpDown),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, ValueChangedCallback, CoerceValueCallback));

        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register(
            "MinValue", typeof(double), typeof(NumericUpDown), new PropertyMetadata(double.MinValue, LimitChangedCallback));

        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register(
            "MaxValue", typeof(double), typeof(NumericUpDown), new PropertyMetadata(double.MaxValue, LimitChangedCallback));

        public static readonly DependencyProperty IncrementProperty = DependencyProperty.Register(
            "Increment", typeof(double), typeof(NumericUpDown), new PropertyMetadata(1.0));

        public static readonly DependencyProperty DecimalPlacesProperty = DependencyProperty.Register(
            "DecimalPlaces", typeof(int), typeof(NumericUpDown), new PropertyMetadata(0, FormatChangedCallback));

        public static readonly DependencyProperty ThousandSeparatorProperty = DependencyProperty.Register(
            "ThousandSeparator", typeof(string), typeof(NumericUpDown), new PropertyMetadata("", FormatChangedCallback));

        public event ValueChangedEventHandler ValueChanged;

        private readonly TextBox textBox = new TextBox();

        public NumericUpDown()
        {
            RepeatButton up = new RepeatButton { Content = "\u25B2" };
            RepeatButton down = new RepeatButton { Content = "\u25BC" };
            up.Click += (s, e) => Value += Increment;
            down.Click += (s, e) => Value -= Increment;
            textBox.LostFocus += (s, e) => ReadText();
            textBox.KeyDown += (s, e) =>
            {
                if (e.Key == Key.Enter)
                {
                    ReadText();
                }
            };

            Grid grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition());
            Grid.SetRowSpan(textBox, 2);
            Grid.SetColumn(up, 1);
            Grid.SetColumn(down, 1);
            Grid.SetRow(down, 1);
            grid.Children.Add(textBox);
            grid.Children.Add(up);
            grid.Children.Add(down);
            Content = grid;
            ShowValue();
        }

        public double Value
        {
            get { return (double) GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public double MinValue
        {
            get { return (double) GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        public double MaxValue
        {
            get { return (double) GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        public double Increment
        {
            get { return (double) GetValue(IncrementProperty); }
            set { SetValue(IncrementProperty, value); }
        }

        public int DecimalPlaces
        {
            get { return (int) GetValue(DecimalPlacesProperty); }
            set { SetValue(DecimalPlacesProperty, value); }
        }

        public string ThousandSeparator
        {
            get { return (string) GetValue(ThousandSeparatorProperty); }
            set { SetValue(ThousandSeparatorProperty, value); }
        }

        private NumberFormatInfo Format
        {
            get
            {
                NumberFormatInfo format = (NumberFormatInfo) CultureInfo.CurrentCulture.NumberFormat.Clone();
                format.NumberGroupSeparator = ThousandSeparator ?? "";
                format.NumberDecimalDigits = DecimalPlaces;
                return format;
            }
        }

        private void ShowValue()
        {
            textBox.Text = Value.ToString("N", Format);
        }

        private void ReadText()
        {
            NumberFormatInfo format = Format;
            string text = format.NumberGroupSeparator.Length > 0
                ? textBox.Text.Replace(format.NumberGroupSeparator, "")
                : textBox.Text;
            double typed;
            if (double.TryParse(text, NumberStyles.Float, format, out typed))
            {
                Value = typed;
            }
            ShowValue();
        }

        private static void ValueChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NumericUpDown upDown = (NumericUpDown) d;
            upDown.ShowValue();
            upDown.ValueChanged?.Invoke(upDown, new ValueChangedEventArgs());
        }

        private static object CoerceValueCallback(DependencyObject d, object value)
        {
            NumericUpDown upDown = (NumericUpDown) d;
            return Math.Max(upDown.MinValue, Math.Min(upDown.MaxValue, (double) value));
        }

        private static void LimitChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(ValueProperty);
        }

        private static void FormatChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((NumericUpDown) d).ShowValue();
        }
    }
}
