/*
 * Ties one store selector to a StationLoadout in both directions. Setting StationLoadout
 * subscribes to its PropertyChanged and selects its current ordnance. A later change of Ordnance
 * on the loadout moves the selection, and a user's selection writes back into the loadout. Weight
 * and DI are set from outside and only displayed; the weight text follows WeightUnit, which starts
 * as pounds.
 */
using System.Collections;
using System.ComponentModel;
using System.Windows.Controls;
using DCSMP.DB.Units;
using DCSMP.Model;
using static DCSMP.DB.AircraftDB;

namespace DCSMPControls.Components
{
    /// <summary>
    /// One station of the loadout: lists the stores the station may carry, shows the loaded one as
    /// selected and writes a new selection into StationLoadout; shows the station's weight and DI.
    /// </summary>
    public partial class StationControl : UserControl
    {
        private StationLoadout _StationLoadout;
        private WeightUnit _WeightUnit = WeightUnit.lb;
        private Weight _Weight = Weight.ZERO;
        private double _DI;

        public StationControl()
        {
            InitializeComponent();
        }

        public IEnumerable ItemsSource
        {
            get { return StoreBox.ItemsSource; }
            set { StoreBox.ItemsSource = value; }
        }

        public ItemCollection Items
        {
            get { return StoreBox.Items; }
        }

        public StationLoadout StationLoadout
        {
            get { return _StationLoadout; }
            set
            {
                // The old loadout is unsubscribed first, so it no longer moves this control's
                // selection and its event no longer holds a reference to the control.
                if (_StationLoadout != null)
                {
                    _StationLoadout.PropertyChanged -= StationLoadout_PropertyChanged;
                }
                _StationLoadout = value;
                // A null loadout leaves the current selection as it is.
                if (_StationLoadout != null)
                {
                    _StationLoadout.PropertyChanged += StationLoadout_PropertyChanged;
                    StoreBox.SelectedItem = _StationLoadout.Ordnance;
                }
            }
        }

        public WeightUnit WeightUnit
        {
            get { return _WeightUnit; }
            set
            {
                _WeightUnit = value;
                ShowWeight();
            }
        }

        public Weight Weight
        {
            get { return _Weight; }
            set
            {
                _Weight = value;
                ShowWeight();
            }
        }

        public double DI
        {
            get { return _DI; }
            set
            {
                _DI = value;
                DIText.Text = "DI " + value.ToString("0.0");
            }
        }

        private void ShowWeight()
        {
            // Rounds to a whole number and adds the unit's converter text; for example, 1234.6 in
            // pounds shows as 1235 followed by that text.
            WeightText.Text = _Weight.getInUnit(_WeightUnit).ToString("0") + " " +
                              TypeDescriptor.GetConverter(typeof(WeightUnit)).ConvertToString(_WeightUnit);
        }

        private void StationLoadout_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of Ordnance moves the selection; other property changes leave it
            // alone.
            if (e.PropertyName == "Ordnance")
            {
                StoreBox.SelectedItem = _StationLoadout.Ordnance;
            }
        }

        private void StoreBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Ordnance selected = StoreBox.SelectedItem as Ordnance;
            // Skips null and the ordnance already loaded. Selections made by the setter or by the
            // handler above therefore write nothing back and cannot loop.
            if (_StationLoadout != null && selected != null && !selected.Equals(_StationLoadout.Ordnance))
            {
                _StationLoadout.Ordnance = selected;
            }
        }
    }
}
