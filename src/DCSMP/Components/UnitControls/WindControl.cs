using System;
using System.Windows;
using System.Windows.Controls;
using DCSMP.DB.Units;
using ControlLib;
using System.ComponentModel;

namespace DCSMP.Components.UnitControls
{
    /// <summary>
    /// Interaction logic for WindControl.xaml
    /// </summary>
    public partial class WindControl : UserControl
    {

        #region PropertyChanged Event
        //! The OnPropertyChanged function invokes the event PropertyChanged 
        protected void OnPropertyChanged(string name)
        {
            // With no subscribers the null-conditional skips the call.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        #endregion

        #region Public functions
        /// <summary>
        /// The ValueChanged EventHandler
        /// </summary>
        [Browsable(true)]
        public event EventHandler ValueChanged;

        /// <summary>
        /// Added so that it's possible to make bindings with this control
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Wrapper for the DirectionProperty
        /// </summary>
        [Browsable(true)]
        public int Direction
        {
            get => (int)GetValue(DirectionProperty);
            set => SetValue(DirectionProperty, value);
        }

        /// <summary>
        /// Callback used for the DirectionProperty
        /// </summary>
        /// <param name="d">The DependencyObject</param>
        /// <param name="e">The event</param>
        static private void WindDirChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The cast holds because both properties are registered with WindControl as owner
            // type.
            var windControl = (WindControl)d;
            var val = (int)e.NewValue;

            // Events are raised only when the inner up-down shows a different value, so setting
            // the value it already displays raises neither PropertyChanged nor ValueChanged.
            if ((int)windControl.DirUpDown.Value != val)
            {
                windControl.DirUpDown.Value = val;
                // PropertyChanged is raised before ValueChanged, and both fire only after the
                // inner control has been updated.
                windControl.OnPropertyChanged(DIRECTION_PROPERTY);
                windControl.OnValueChanged();
            }
        }

        /// <summary>
        /// Validation callback for DirectionProperty
        /// </summary>
        /// <param name="value">The value to test</param>
        /// <returns>
        /// True if the value is between 1 and 360
        /// </returns>
        static private bool ValidateDirCallback(object value)
        {
            var val = (int)value;

            // Both ends are included, so north is 360 and 0 is rejected; the registered default is
            // 360.
            if (val >= 1 && val <= 360)
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Coerce the value so that it's not invalid
        /// </summary>
        /// <param name="d">The DepedencyObject</param>
        /// <param name="value">The value</param>
        /// <returns>
        /// The coerced value
        /// </returns>
        static private object CoerceDirCallback(DependencyObject d, object value)
        {
            var val = (int)value;
            // Clamps into 1..360, e.g. 0 becomes 1 and 400 becomes 360.
            if (val < 1)
            {
                return 1;
            }
            if (val > 360)
            {
                return 360;
            }
            return val;
        }

        /// <summary>
        /// Wrapper for the SpeedProperty
        /// </summary>
        [Browsable(true)]
        public Speed Speed
        {
            get => (Speed)GetValue(SpeedProperty);
            set => SetValue(SpeedProperty, value);
        }

        /// <summary>
        /// Callback used for the SpeedProperty
        /// </summary>
        /// <param name="d">The DependencyObject</param>
        /// <param name="e">The event</param>
        static private void SpeedChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var windControl = (WindControl)d;
            var val = (Speed)e.NewValue;

            // Same guard as for direction: the events fire only when speedControl holds a
            // different Speed.
            if (windControl.speedControl.Value != val)
            {
                windControl.speedControl.Value = val;
                windControl.OnPropertyChanged(SPEED_PROPERTY);
                windControl.OnValueChanged();
            }
        }

        /// <summary>
        /// Validation callback for SpeedProperty
        /// </summary>
        /// <param name="value">The value to test</param>
        /// <returns>
        /// True if the value is not negative
        /// </returns>
        static private bool ValidateSpeedCallback(object value)
        {
            // Zero is accepted, so a calm wind of Speed.ZERO is valid and is also the registered
            // default.
            return (Speed)value >= Speed.ZERO;
        }

        /// <summary>
        /// Coerce the value so that it's not invalid
        /// </summary>
        /// <param name="d">The DepedencyObject</param>
        /// <param name="value">The value</param>
        /// <returns>
        /// The coerced value
        /// </returns>
        static private object CoerceSpeedCallback(DependencyObject d, object value)
        {
            var val = (Speed)value;
            // Negative speeds are raised to Speed.ZERO; other values pass through unchanged.
            if (val < Speed.ZERO)
            {
                return Speed.ZERO;
            }
            return val;
        }
        #endregion

        /// <summary>
        /// the dependency property for DirectionProperty
        /// </summary>
        public readonly static DependencyProperty DirectionProperty = DependencyProperty.Register("Direction", typeof(int), typeof(WindControl),
            new FrameworkPropertyMetadata(360, new PropertyChangedCallback(WindDirChangedCallback), new CoerceValueCallback(CoerceDirCallback)),
            new ValidateValueCallback(ValidateDirCallback));

        /// <summary>
        ///  The (public) properties string identifier.
        /// </summary>
        public const string DIRECTION_PROPERTY = "Direction";

        /// <summary>
        /// the dependency property for SpeedProperty
        /// </summary>
        public readonly static DependencyProperty SpeedProperty = DependencyProperty.Register("Speed", typeof(Speed), typeof(WindControl),
            new FrameworkPropertyMetadata(Speed.ZERO, new PropertyChangedCallback(SpeedChangedCallback), new CoerceValueCallback(CoerceSpeedCallback)),
            new ValidateValueCallback(ValidateSpeedCallback));

        /// <summary>
        ///  The (public) properties string identifier.
        /// </summary>
        public const string SPEED_PROPERTY = "Speed";

        /// <summary>
        /// Constructor of WindControl. initializes the component
        /// </summary>
        public WindControl()
        {
            // InitializeComponent must run first so that Content holds the inner Grid. The
            // DataContext is set on that Grid rather than on this control, so bindings a form
            // places on WindControl itself still resolve against the form's own DataContext.
            InitializeComponent();
            (Content as FrameworkElement).DataContext = this;
        }

        /// <summary>
        /// Raises the ValueChanged event
        /// </summary>
        private void OnValueChanged()
        {
            ValueChanged?.Invoke(this, new EventArgs());
        }
    }
}
