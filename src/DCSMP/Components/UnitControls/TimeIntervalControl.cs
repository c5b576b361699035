/*
 * Lets the user edit a time interval in the chosen TimeUnit on the generic UnitControl. There is
 * no UnitChanging override, so after any unit switch the caller puts back the limits set here.
 */
using DCSMP.DB.Units;
using System.Windows;

namespace DCSMP.Components.UnitControls
{
    /// <summary>
    /// Numeric Updown Control to Control TimeIntervalts
    /// </summary>
    public class TimeIntervalControl : UnitControl<TimeInterval, TimeUnit>
    {
        /// <summary>
        /// Value Property
        /// </summary>
        public static DependencyProperty ValueProperty =
        DependencyProperty.Register(
             VALUE_PROPERTY, typeof(TimeInterval), typeof(TimeIntervalControl),
                new FrameworkPropertyMetadata(TimeInterval.ZERO, new PropertyChangedCallback(ValueChangedCallback), new CoerceValueCallback(CoerceUnitValueCallback)));

        /// <summary>
        /// Value of the Component
        /// </summary>
        public override TimeInterval Value
        {
            get { return (TimeInterval)GetValue(ValueProperty); }
            set
            {
                SetValue(ValueProperty, value);
                SyncFromValue();
            }
        }
        protected static object CoerceUnitValueCallback(DependencyObject d, object baseValue)
        {
            // Null becomes ZERO, so the base can still convert Value for display.
            if (null == baseValue) { return TimeInterval.ZERO; }
            return baseValue;
        }
        static TimeIntervalControl()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(TimeIntervalControl),
                new FrameworkPropertyMetadata(typeof(TimeIntervalControl)));
        }
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The range 0 to 9999, with one decimal and a step of 0.5, stays for every unit. For
            // example, the arrows move 2.0 to 2.5 and then to 3.0.
            this.PART_UpDown.MinValue = 0;
            this.PART_UpDown.MaxValue = 9999;
            this.PART_UpDown.DecimalPlaces = 1;
            this.PART_UpDown.Increment = 0.5;
        }
    }
}
