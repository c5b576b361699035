/*
 * Exposes runway heading number, elevation, length and a runway condition value as dependency
 * properties. Each raises PropertyChanged on change, and the content's DataContext is set to the
 * control, so its markup binds to them. Runway and RCR have fixed ranges enforced by validate and
 * coerce callbacks; Elevation and Length have non-negative floors.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using ControlLib;
using DCSMP.DB;
using DCSMP.DB.Units;

namespace DCSMPControls.Components
{
    /// <summary>
    /// Interaction logic for RunwayControl.xaml
    /// </summary>
    public partial class RunwayControl : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public RunwayControl()
        {
            InitializeComponent();
            (Content as FrameworkElement).DataContext = this;
        }

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public const string RUNWAY_PROPERTY = "Runway";

        /// <summary>
        /// Defaults to 1 and accepts only 1 to 36.
        /// </summary>
        public static readonly DependencyProperty RunwayProperty
            = DependencyProperty.Register(
                "Runway",
                typeof(Int32),
                typeof(RunwayControl),
                new FrameworkPropertyMetadata(1, RunwayChangedCallback, CoerceRunwayCallback),
                ValidateRunwayCallback);

        [Browsable(true)]
        public Int32 Runway
        {
            set { SetValue(RunwayProperty, value); }
            get { return (Int32) GetValue(RunwayProperty); }
        }

        private static void RunwayChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RunwayControl) d).OnPropertyChanged(RUNWAY_PROPERTY);
        }

        private static bool ValidateRunwayCallback(object value)
        {
            Int32 v = (Int32) value;
            // A value outside 1–36 fails validation, and SetValue then throws ArgumentException.
            if ((v >= 1) && (v <= 36)) return true;
            return false;
        }

        private static object CoerceRunwayCallback(DependencyObject d, object value)
        {
            Int32 v = (Int32)value;
            // Clamps into 1–36: 0 becomes 1 and 40 becomes 36.
            if (v < 1) return 1;
            if (v > 36) return 36;
            return v;
        }

        public const string ELEVATION_PROPERTY = "Elevation";

        /// <summary>
        /// Defaults to null and has no validation; the coerce callback turns null or negative
        /// values into zero.
        /// </summary>
        public static readonly DependencyProperty ElevationProperty
            = DependencyProperty.Register(
                "Elevation",
                typeof(Altitude),
                typeof(RunwayControl),
                new FrameworkPropertyMetadata(null, ElevationChangedCallback, CoerceElevationCallback));

        [Browsable(true)]
        public Altitude Elevation
        {
            set { SetValue(ElevationProperty, value); }
            get { return (Altitude) GetValue(ElevationProperty); }
        }

        private static void ElevationChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RunwayControl)d).OnPropertyChanged(ELEVATION_PROPERTY);
        }

        private static object CoerceElevationCallback(DependencyObject d, object value)
        {
            Altitude v = (Altitude) value;
            // A null elevation is coerced to zero rather than left empty.
            return (v == null || v < Altitude.ZERO) ? Altitude.ZERO : v;
        }

        public const string LENGTH_PROPERTY = "Length";

        /// <summary>
        /// Defaults to null; validation accepts null or any non-negative length.
        /// </summary>
        public static readonly DependencyProperty LengthProperty
            = DependencyProperty.Register(
                "Length",
                typeof(Length),
                typeof(RunwayControl),
                new FrameworkPropertyMetadata(null, LengthChangedCallback, CoerceLengthCallback),
                ValidateLengthCallback);

        [Browsable(true)]
        public Length Length
        {
            set { SetValue(LengthProperty, value); }
            get { return (Length)GetValue(LengthProperty); }
        }

        private static void LengthChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RunwayControl)d).OnPropertyChanged(LENGTH_PROPERTY);
        }

        private static bool ValidateLengthCallback(object value)
        {
            Length v = (Length)value;
            return (v == null || v >= Length.ZERO);
        }

        private static object CoerceLengthCallback(DependencyObject d, object value)
        {
            Length v = (Length)value;
            // Null and negative lengths both become zero.
            return (v == null || v < Length.ZERO) ? Length.ZERO : v;
        }

        public const string RCR_PROPERTY = "RCR";

        /// <summary>
        /// Defaults to 5 and accepts only 5 to 23.
        /// </summary>
        public static readonly DependencyProperty RCRProperty
            = DependencyProperty.Register(
                "RCR",
                typeof(Int32),
                typeof(RunwayControl),
                new FrameworkPropertyMetadata(5, RCRChangedCallback, CoerceRCRCallback),
                ValidateRCRCallback);

        [Browsable(true)]
        public Int32 RCR
        {
            set { SetValue(RCRProperty, value); }
            get { return (Int32)GetValue(RCRProperty); }
        }

        private static void RCRChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RunwayControl)d).OnPropertyChanged(RCR_PROPERTY);
        }

        private static bool ValidateRCRCallback(object value)
        {
            Int32 v = (Int32)value;
            // Both bounds are inclusive, so 5 and 23 are valid and 4 or 24 fail validation.
            return (v >= 5 && v <= 23);
        }

        private static object CoerceRCRCallback(DependencyObject d, object value)
        {
            Int32 v = (Int32)value;
            // Clamps into 5–23: 2 becomes 5 and 30 becomes 23.
            if (v < 5) return 5;
            if (v > 23) return 23;
            return v;
        }
    }
}
