/*
 * Lets the user edit a distance as a number in a chosen length unit, using the generic UnitControl
 * for syncing between Value, the number box and the read-only label. The dependency property
 * stores the Distance. The template hook starts the box in km, and each unit switch sets the
 * decimals, step and maximum for the new unit.
 */
using System.Windows;

namespace DCSMP.Components.UnitControls
{
    /// <summary>
    /// Numeric Updown Control to control distance
    /// </summary>
    public class DistanceControl : UnitControl<DCSMP.DB.Units.Distance, DCSMP.DB.Units.LengthUnit>
    {
        /// <summary>
        /// Value Property
        /// </summary>
        public static DependencyProperty ValueProperty =
        DependencyProperty.Register(
             VALUE_PROPERTY, typeof(DCSMP.DB.Units.Distance), typeof(DistanceControl),
                new FrameworkPropertyMetadata(DCSMP.DB.Units.Distance.ZERO, new PropertyChangedCallback(ValueChangedCallback), new CoerceValueCallback(CoerceUnitValueCallback)));

        /// <summary>
        /// Value of the control
        /// </summary>
        public override DCSMP.DB.Units.Distance Value
        {
            get { return (DCSMP.DB.Units.Distance)GetValue(ValueProperty); }
            set
            {
                // Bindings and XAML go through SetValue and the change callback only. Assigning
                // here additionally runs SyncFromValue, which also rewrites the read-only label.
                SetValue(ValueProperty, value);
                SyncFromValue();
            }
        }
        protected static object CoerceUnitValueCallback(DependencyObject d, object baseValue)
        {
            // Coerces null to ZERO so the base conversions always have a Distance to work on.
            if (null == baseValue) { return DCSMP.DB.Units.Distance.ZERO; }
            return baseValue;
        }
        static DistanceControl()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(DistanceControl),
                new FrameworkPropertyMetadata(typeof(DistanceControl)));
        }
        /// <summary>
        /// Applys fixed Values, defines which Values are available in UI
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Set before the base call, which puts DefaultUnit into the unit box, so distances
            // start in km. DecimalPlaces 0 below still stays until a switch, because that first
            // selection raises no UnitChanging.
            this.DefaultUnit = DCSMP.DB.Units.LengthUnit.km;
            base.OnApplyTemplate();
            this.PART_UpDown.MinValue = 0;
            this.PART_UpDown.DecimalPlaces = 0;
            this.PART_UpDown.Increment = 1.0;
            this.PART_UpDown.ThousandSeparator = "";
        }

        /// <summary>
        /// Defines the Values min and max available, as well as the display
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
                    // MinValue is left at the Double.MinValue that UnitBox_SelectionChanged set
                    // before calling here. Returning true tells it to keep these limits rather
                    // than restore the old ones.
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
