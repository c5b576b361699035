/*
 * Lets the user edit a speed in a chosen SpeedUnit on the generic UnitControl. The template hook
 * gives a single 0 to 2000 range for the starting unit. Switching units sets the maximum for the
 * new unit, with no decimals and a step of 1.
 */
using DCSMP.DB.Units;
using System.Windows;

namespace DCSMP.Components.UnitControls
{
    /// <summary>
    /// Numeric Updown Control to Control Speed
    /// </summary>
    public class SpeedControl : UnitControl<Speed, SpeedUnit>
    {
        /// <summary>
        /// Value Property
        /// </summary>
        public static DependencyProperty ValueProperty =
        DependencyProperty.Register(
             VALUE_PROPERTY, typeof(Speed), typeof(SpeedControl),
                new FrameworkPropertyMetadata(Speed.ZERO, new PropertyChangedCallback(ValueChangedCallback), new CoerceValueCallback(CoerceUnitValueCallback)));

        /// <summary>
        /// Value of the Speed Control
        /// </summary>
        public override Speed Value
        {
            get { return (Speed)GetValue(ValueProperty); }
            set
            {
                // SetValue starts ValueChangedCallback, which writes the box only when the number
                // is within its limits. SyncFromValue then writes the box and the label directly.
                SetValue(ValueProperty, value);
                SyncFromValue();
            }
        }
        protected static object CoerceUnitValueCallback(DependencyObject d, object baseValue)
        {
            // Null becomes ZERO, so Value stays convertible.
            if (null == baseValue) { return Speed.ZERO; }
            return baseValue;
        }
        static SpeedControl()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(SpeedControl),
                new FrameworkPropertyMetadata(typeof(SpeedControl)));
        }
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The 0 to 2000 range applies to whichever unit the box starts on, because the first
            // selection raises no UnitChanging. A later switch replaces it with the per-unit
            // limits below.
            this.PART_UpDown.MinValue = 0;
            this.PART_UpDown.MaxValue = 2000;
            this.PART_UpDown.DecimalPlaces = 0;
            this.PART_UpDown.Increment = 1.0;
        }
        /// <summary>
        /// When the Unit Chnages
        /// </summary>
        /// <param name="unit"></param>
        /// <returns></returns>
        protected override bool UnitChanging(DCSMP.DB.Units.SpeedUnit unit)
        {
            // Knots allow up to 3000, km/h and m/s up to 1000. A unit not listed keeps the current
            // limits.
            switch (unit)
            {
                // Each branch sets MinValue 0 again, because the caller widened it to
                // Double.MinValue before this call.
                case DCSMP.DB.Units.SpeedUnit.kts:
                    this.PART_UpDown.DecimalPlaces = 0;
                    this.PART_UpDown.Increment = 1;
                    this.PART_UpDown.MinValue = 0;
                    this.PART_UpDown.MaxValue = 3000;
                    break;
                case DCSMP.DB.Units.SpeedUnit.km_h:
                    this.PART_UpDown.DecimalPlaces = 0;
                    this.PART_UpDown.Increment = 1;
                    this.PART_UpDown.MinValue = 0;
                    this.PART_UpDown.MaxValue = 1000;
                    break;
                case DCSMP.DB.Units.SpeedUnit.m_s:
                    this.PART_UpDown.DecimalPlaces = 0;
                    this.PART_UpDown.Increment = 1;
                    this.PART_UpDown.MinValue = 0;
                    this.PART_UpDown.MaxValue = 1000;
                    break;

            }
            // Returning true makes the caller keep these limits rather than restore the previous
            // ones.
            return true;
        }
    }
}
