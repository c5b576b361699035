/*
 * Exposes QNH, wind layers and ground temperature as dependency properties, each raising
 * PropertyChanged when its value changes. The control makes itself the DataContext of its content,
 * so the markup binds directly to these properties.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using DCSMP.DB.Units;
using DCSMP.Model;

namespace DCSMPControls.Components
{
    /// <summary>
    /// Interaction logic for MeteoControl.xaml
    /// </summary>
    public partial class MeteoControl : UserControl
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public MeteoControl()
        {
            InitializeComponent();
            (Content as FrameworkElement).DataContext = this;
        }

        public const string QNH_PROPERTY = "QNH";

        /// <summary>
        /// Defaults to standard pressure; a value must be above zero to be accepted.
        /// </summary>
        public static readonly DependencyProperty QNHProperty
            = DependencyProperty.Register(
                "QNH",
                typeof(Pressure),
                typeof(MeteoControl),
                new FrameworkPropertyMetadata(Pressure.STANDARD, QNHChangedCallback, CoerceQNHCallback),
                ValidateQNHCallback);

        [Browsable(true)]
        public Pressure QNH
        {
            set { SetValue(QNHProperty, value); }
            get { return (Pressure)GetValue(QNHProperty); }
        }

        private static void QNHChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MeteoControl)d).OnPropertyChanged(QNH_PROPERTY);
        }

        private static bool ValidateQNHCallback(object value)
        {
            // Zero and anything below it are rejected, so SetValue throws ArgumentException for
            // such values.
            return (Pressure)value > Pressure.ZERO;
        }

        private static object CoerceQNHCallback(DependencyObject d, object value)
        {
            Pressure p = (Pressure)value;
            return p < Pressure.ZERO ? Pressure.ZERO : p;
        }

        public const string WINDLAYERS_PROPERTY = "WindLayers";

        /// <summary>
        /// Wind layers are stored as text and default to the zero layer's string form.
        /// </summary>
        public static readonly DependencyProperty WindLayersProperty
            = DependencyProperty.Register(
                "WindLayers",
                typeof(string),
                typeof(MeteoControl),
                new FrameworkPropertyMetadata(WindLayer.ZERO.ToString(), WindLayersChangedCallback),
                ValidateWindLayersCallback);

        [Browsable(true)]
        public string WindLayers
        {
            set { SetValue(WindLayersProperty, value); }
            get { return (string)GetValue(WindLayersProperty); }
        }

        private static void WindLayersChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MeteoControl)d).OnPropertyChanged(WINDLAYERS_PROPERTY);
        }

        private static bool ValidateWindLayersCallback(object value)
        {
            try
            {
                // A string is valid only if ParseMultiple completes; any exception it throws marks
                // the value invalid and SetValue throws.
                WindLayer.ParseMultiple((string) value);
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        private static object CoerceWindSpeedCallback(DependencyObject d, object value)
        {
            Speed s = (Speed)value;
            return s < Speed.ZERO ? Speed.ZERO : s;
        }

        public const string GROUNDTEMP_PROPERTY = "GroundTemp";

        /// <summary>
        /// Defaults to standard temperature and has no validation or coercion.
        /// </summary>
        public static readonly DependencyProperty GroundTempProperty
            = DependencyProperty.Register(
                "GroundTemp",
                typeof(Temperature),
                typeof(MeteoControl),
                new FrameworkPropertyMetadata(Temperature.STANDARD, GroundTempChangedCallback));

        [Browsable(true)]
        public Temperature GroundTemp
        {
            set { SetValue(GroundTempProperty, value); }
            get { return (Temperature)GetValue(GroundTempProperty); }
        }

        private static void GroundTempChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MeteoControl)d).OnPropertyChanged(GROUNDTEMP_PROPERTY);
        }
    }
}
