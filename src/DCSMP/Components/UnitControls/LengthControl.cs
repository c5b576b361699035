/*
 * Lets the user edit a Length as a number in a chosen LengthUnit, built on the generic
 * UnitControl. The dependency property keeps the Length, while the base class turns it into a
 * number for the selected unit and back. The template hook fixes the starting limits, and a unit
 * switch adjusts the decimals, step and maximum.
 */
using DCSMP.DB.Units;
using System.Windows;
using System.Windows.Controls;

namespace DCSMP.Components.UnitControls
{
    /// <summary>
    /// Numeric Updown to control Length
    /// </summary>
    public class LengthControl : UnitControl<Length, LengthUnit>
    {

        /// <summary>
        /// Value Property
        /// </summary>
        public static DependencyProperty ValueProperty =
        DependencyProperty.Register(
             VALUE_PROPERTY, typeof(Length), typeof(LengthControl),
                new FrameworkPropertyMetadata(Length.ZERO, new PropertyChangedCallback(ValueChangedCallback), new CoerceValueCallback(CoerceUnitValueCallback)));

        /// <summary>
        /// Value of this Component
        /// </summary>
        public override Length Value
        {
            get { return (Length)GetValue(ValueProperty); }
            set
            {
                // Only this path runs SyncFromValue. A binding update reaches the box through
                // ValueChangedCallback instead, which leaves the label untouched.
                SetValue(ValueProperty, value);
                SyncFromValue();
            }
        }
        protected static object CoerceUnitValueCallback(DependencyObject d, object baseValue)
        {
            // Null becomes ZERO, so Value can always be converted for display.
            if (null == baseValue) { return Length.ZERO; }
            return baseValue;
        }
        static LengthControl()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(LengthControl),
                new FrameworkPropertyMetadata(typeof(LengthControl)));
        }
        /// <summary>
        /// Standard Constructor
        /// </summary>
        public LengthControl() : base()
        {

        }
        /// <summary>
        /// Applies Style to Physical Components
        /// </summary>
        public override void OnApplyTemplate()
        {
            // No DefaultUnit is set here, so the unit box starts on whatever DefaultUnit the owner
            // set, or the default LengthUnit value if none was set.
            base.OnApplyTemplate();
            this.PART_UpDown.MinValue = 0;
            this.PART_UpDown.DecimalPlaces = 0;
            this.PART_UpDown.Increment = 1.0;
            this.PART_UpDown.ThousandSeparator = "";
        }

        /// <summary>
        /// When the Length-Unit selected changes
        /// </summary>
        /// <param name="unit"></param>
        /// <returns></returns>
        protected override bool UnitChanging(LengthUnit unit)
        {
            switch (unit)
            {
                case LengthUnit.NM:
                case LengthUnit.km:
                    this.PART_UpDown.DecimalPlaces = 2;
                    this.PART_UpDown.Increment = 1.0 / 10;
                    this.PART_UpDown.MaxValue = 9999.9;
                    break;
                case LengthUnit.ft:
                case LengthUnit.m:
                default:
                    // After a switch, MinValue stays at the Double.MinValue set by the caller,
                    // since no branch sets it. Returning true keeps these limits.
                    this.PART_UpDown.MaxValue = 99999;
                    this.PART_UpDown.DecimalPlaces = 0;
                    this.PART_UpDown.Increment = 1;
                    break;
            }
            return true;
        }
    }
}
