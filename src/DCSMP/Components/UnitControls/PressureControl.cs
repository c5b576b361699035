/*
 * Lets the user edit a pressure in hPa, inHg or mmHg on the generic UnitControl. Unlike the other
 * unit controls, it applies the limits for the starting unit as soon as the template is applied.
 * Every later switch then sets a fixed range per unit.
 */
using System.Windows;

namespace DCSMP.Components.UnitControls
{
    /// <summary>
    /// Numeric Updown Control to control Pressures
    /// </summary>
    public class PressureControl : UnitControl<DCSMP.DB.Units.Pressure, DCSMP.DB.Units.PressureUnit>
    {
        /// <summary>
        /// Value Property
        /// </summary>
        public static DependencyProperty ValueProperty =
        DependencyProperty.Register(
             VALUE_PROPERTY, typeof(DCSMP.DB.Units.Pressure), typeof(PressureControl),
                new FrameworkPropertyMetadata(DCSMP.DB.Units.Pressure.STANDARD, new PropertyChangedCallback(ValueChangedCallback), new CoerceValueCallback(CoerceUnitValueCallback)));

        /// <summary>
        /// Value of the Component
        /// </summary>
        public override DCSMP.DB.Units.Pressure Value
        {
            get { return (DCSMP.DB.Units.Pressure)GetValue(ValueProperty); }
            set
            {
                // Writing here also refreshes the box and the read-only label through
                // SyncFromValue. Bindings skip this setter.
                SetValue(ValueProperty, value);
                SyncFromValue();
            }
        }

        protected static object CoerceUnitValueCallback(DependencyObject d, object baseValue)
        {
            // Null becomes STANDARD, the same value registered as the default above.
            if (null == baseValue) { return DCSMP.DB.Units.Pressure.STANDARD; }
            return baseValue;
        }

        static PressureControl()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(PressureControl),
                new FrameworkPropertyMetadata(typeof(PressureControl)));
        }
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // This applies the limits of the starting unit right away. It requires a selected
            // unit, because SelectedUnit.Value throws when no unit is selected.
            this.UnitChanging(this.SelectedUnit.Value);
        }
        /// <summary>
        /// When the Unit Chnages
        /// </summary>
        /// <param name="unit"></param>
        /// <returns></returns>
        protected override bool UnitChanging(DCSMP.DB.Units.PressureUnit unit)
        {
            // Any PressureUnit not listed keeps the Double.MinValue to Double.MaxValue range the
            // caller set just before this call.
            switch (unit)
            {
                // The three ranges cover about the same pressures. For example, 711 mmHg and 28.0
                // inHg are both close to 948 hPa.
                case DCSMP.DB.Units.PressureUnit.hPa:
                    this.PART_UpDown.DecimalPlaces = 0;
                    this.PART_UpDown.Increment = 1;
                    this.PART_UpDown.MinValue = 948;
                    this.PART_UpDown.MaxValue = 1083;
                    break;
                case DCSMP.DB.Units.PressureUnit.inHg:
                    this.PART_UpDown.DecimalPlaces = 2;
                    this.PART_UpDown.Increment = 1.0 / 100;
                    this.PART_UpDown.MinValue = 28.0;
                    this.PART_UpDown.MaxValue = 32.0;
                    break;
                case DCSMP.DB.Units.PressureUnit.mmHg:
                    this.PART_UpDown.DecimalPlaces = 0;
                    this.PART_UpDown.Increment = 1;
                    this.PART_UpDown.MinValue = 711;
                    this.PART_UpDown.MaxValue = 813;
                    break;
            }
            return true;
        }
    }
}
