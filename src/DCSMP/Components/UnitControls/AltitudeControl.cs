/*
 * Lets the user edit an altitude as a number in a chosen length unit, on top of the generic
 * UnitControl, which keeps the number box, the read-only label and Value in step. The dependency
 * property holds the Altitude itself. The template hook sets the starting unit and limits, and
 * each later unit switch sets the decimals, step and maximum for the new unit.
 */
using System.Windows;

namespace DCSMP.Components.UnitControls
{
    /// <summary>
    /// Numeric Updown Control to control Altitude
    /// </summary>
    public class AltitudeControl : UnitControl<DCSMP.DB.Units.Altitude, DCSMP.DB.Units.LengthUnit>
    {
        /// <summary>
        /// Value property
        /// </summary>
        public static DependencyProperty ValueProperty =
        DependencyProperty.Register(
             VALUE_PROPERTY, typeof(DCSMP.DB.Units.Altitude), typeof(AltitudeControl),
                new FrameworkPropertyMetadata(DCSMP.DB.Units.Altitude.ZERO, new PropertyChangedCallback(UnitControl<DCSMP.DB.Units.Altitude, DCSMP.DB.Units.LengthUnit>.ValueChangedCallback), new CoerceValueCallback(CoerceUnitValueCallback)));

        /// <summary>
        /// Value of the control
        /// </summary>
        public override DCSMP.DB.Units.Altitude Value
        {
            get { return (DCSMP.DB.Units.Altitude)GetValue(ValueProperty); }
            set
            {
                // XAML and bindings call SetValue directly and skip this setter. Only code that
                // assigns Value here also gets the SyncFromValue refresh of the box and the label.
                SetValue(ValueProperty, value);
                SyncFromValue();
            }
        }
        static AltitudeControl()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(AltitudeControl),
                new FrameworkPropertyMetadata(typeof(AltitudeControl)));
        }
        protected static object CoerceUnitValueCallback(DependencyObject d, object baseValue)
        {
            // A null from a binding becomes ZERO, so the base never calls getInUnit on a null
            // Value.
            if (null == baseValue) { return DCSMP.DB.Units.Altitude.ZERO; }
            return baseValue;
        }
        /// <summary>
        /// Applies certain values to the control 
        /// </summary>
        public override void OnApplyTemplate()
        {
            // This must run before the base call, because the base selects DefaultUnit in the unit
            // box. The limits below then hold until the user picks another unit, since that first
            // selection does not call UnitChanging.
            this.DefaultUnit = DCSMP.DB.Units.Length.DefaultUnit;
            base.OnApplyTemplate();
            this.PART_UpDown.MinValue = 0;
            this.PART_UpDown.DecimalPlaces = 0;
            this.PART_UpDown.Increment = 1.0;
            this.PART_UpDown.ThousandSeparator = "";
        }
        /// <summary>
        /// When the Unit Changes
        /// </summary>
        /// <param name="unit"></param>
        /// <returns></returns>
        protected override bool UnitChanging(DCSMP.DB.Units.LengthUnit unit)
        {
            switch (unit)
            {
                case DCSMP.DB.Units.LengthUnit.NM:
                case DCSMP.DB.Units.LengthUnit.km:
                    this.PART_UpDown.DecimalPlaces = 2;
                    this.PART_UpDown.Increment = 1.0 / 10;
                    // Neither branch sets MinValue, so after a switch it stays at the
                    // Double.MinValue the caller set. Returning true keeps these limits instead of
                    // the old ones.
                    this.PART_UpDown.MaxValue = 9999.9;
                    break;
                case DCSMP.DB.Units.LengthUnit.ft:
                case DCSMP.DB.Units.LengthUnit.m:
                default:
                    this.PART_UpDown.MaxValue = 99999;
                    this.PART_UpDown.DecimalPlaces = 0;
                    this.PART_UpDown.Increment = 1;
                    break;
            }
            return true;
        }
    }
}
