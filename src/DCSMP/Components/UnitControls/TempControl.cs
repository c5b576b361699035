/*
 * Lets the user edit a temperature as a whole number in the chosen unit. There is no UnitChanging
 * override, so the base version returns false on every switch and the caller restores the previous
 * limits. As a result, -100 to 300 with no decimals holds for every unit.
 */
using System.Windows;

namespace DCSMP.Components.UnitControls
{
    /// <summary>
    /// Numeric Updown Control to control Temperature 
    /// </summary>
    public class TempControl : UnitControl<DCSMP.DB.Units.Temperature, DCSMP.DB.Units.TemperatureUnit>
    {
        /// <summary>
        /// Value Property
        /// </summary>
        public static DependencyProperty ValueProperty =
        DependencyProperty.Register(
             VALUE_PROPERTY, typeof(DCSMP.DB.Units.Temperature), typeof(TempControl),
                new FrameworkPropertyMetadata(DCSMP.DB.Units.Temperature.STANDARD, new PropertyChangedCallback(ValueChangedCallback), new CoerceValueCallback(CoerceUnitValueCallback)));

        /// <summary>
        /// Value of the Component
        /// </summary>
        public override DCSMP.DB.Units.Temperature Value
        {
            get { return (DCSMP.DB.Units.Temperature)GetValue(ValueProperty); }
            set
            {
                SetValue(ValueProperty, value);
                SyncFromValue();
            }
        }
        protected static object CoerceUnitValueCallback(DependencyObject d, object baseValue)
        {
            // Null becomes ZERO, not the STANDARD value registered as the default above.
            if (null == baseValue) { return DCSMP.DB.Units.Temperature.ZERO; }
            return baseValue;
        }
        static TempControl()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(TempControl),
                new FrameworkPropertyMetadata(typeof(TempControl)));
        }
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // A bound value outside this range, for example 400 in the shown unit, is not written
            // to the box. SetUpDownVal paints the box red with white text instead.
            this.PART_UpDown.MinValue = -100;
            this.PART_UpDown.MaxValue = 300;
            this.PART_UpDown.DecimalPlaces = 0;
            this.PART_UpDown.Increment = 1.0;
        }
    }
}
