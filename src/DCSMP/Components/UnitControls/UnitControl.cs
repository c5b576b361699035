using ControlLib;
using DCSMP.DB.Units;
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DCSMP.Components.UnitControls
{
    /// <summary>
    /// Generic Control to Control DCSMP.DB.Data Values
    /// </summary>
    public abstract class UnitControl<T, U> : BaseUnitControl, INotifyPropertyChanged where T : Data<U> where U : struct, IConvertible
    {
        /// <summary>
        /// Shared name of every subclass's Value dependency property, also sent in PropertyChanged.
        /// </summary>
        protected const string VALUE_PROPERTY = "Value";
        /// <summary>
        /// Event, when the VAlue has change
        /// </summary>
        [Browsable(true)]
        public event EventHandler ValueChanged;
        /// <summary>
        /// Event, when the Unit has change
        /// </summary>
        [Browsable(true)]
        public event EventHandler UnitChanged;
        /// <summary>
        /// Fires on Value Change (Inherated to implement other interfaces property, dont use)
        /// </summary>
        [Browsable(true)]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Static brushes shared by all instances; white on red marks a value outside the up-down's
        /// limits.
        /// </summary>
        private static SolidColorBrush WhiteBrush = new SolidColorBrush(Colors.White);
        private static SolidColorBrush BlackBrush = new SolidColorBrush(Colors.Black);
        private static SolidColorBrush RedBrush = new SolidColorBrush(Colors.Red);
        private bool _ReadOnly = false;

        /// <summary>
        /// If the Control is just readonly
        /// </summary>
        [Browsable(true)]
        public bool ReadOnly
        {
            get { return this._ReadOnly; }
            set
            {
                this._ReadOnly = value;
                this.UpdateCtrlVisibility();
            }
        }
        /// <summary>
        /// Value of this Component
        /// </summary>
        public abstract T Value
        {
            get;
            set;
        }
        /// <summary>
        /// The default Unit, the Control starts with
        /// </summary>
        [Browsable(true)]
        public U DefaultUnit { get; set; }
        /// <summary>
        /// The selected Unit within the Control
        /// </summary>
        public U? SelectedUnit
        {
            get
            {
                // Null until a unit box with a selection exists; callers then fall back to the
                // default unit.
                if (null == this.PART_UnitBox.SelectedItem)
                {
                    return null;
                }
                return (U)this.PART_UnitBox.SelectedItem;
            }
        }

        /// <summary>
        /// Called when a Value changes in the Underlying UnitControl
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        protected static void ValueChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Registered by each subclass. Pushes the new Value into the up-down in the selected
            // unit, or in the default unit before one is chosen. The cast relies on the coerce
            // callbacks never letting null through.
            UnitControl<T, U> uc = (UnitControl<T, U>)d;
            if (uc.SelectedUnit.HasValue)
            {
                U u = uc.SelectedUnit.Value;                
                uc.SetUpDownVal(((T)e.NewValue).getInUnit(u));
            }
            else
            {
                uc.SetUpDownVal(((T)e.NewValue).getInDefaultUnit());
            }
        }
        /// <summary>
        /// Saves the Local Variables if they change to prevent getting called again and overitten
        /// </summary>
        private bool SkipNextValueUpdate;
        /// <summary>
        /// Mutex ownership is per thread and re-entrant, so the owning thread can wait on it again
        /// without blocking itself.
        /// </summary>
        private Mutex ValueMtx;

        static UnitControl()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(UnitControl<T, U>), new FrameworkPropertyMetadata(typeof(UnitControl<T, U>)));
        }

        public UnitControl() : base()
        {
            this.SkipNextValueUpdate = false;
            this.ValueMtx = new Mutex();
        }

        /// <summary>
        /// When the Selected Unit Changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UnitBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // No unit selected means nothing to convert.
            if (!this.SelectedUnit.HasValue) { return; }
            U u = this.SelectedUnit.Value;
            double OldMin = this.PART_UpDown.MinValue;
            double OldMax = this.PART_UpDown.MaxValue;
            // The range is opened fully so UnitChanging can set min and max in any order; e.g.
            // going from inHg 28-32 to hPa, a minimum of 948 would otherwise sit above the old
            // maximum of 32.
            this.PART_UpDown.MinValue = Double.MinValue;
            this.PART_UpDown.MaxValue = Double.MaxValue;
            ValueMtx.WaitOne();
            // The up-down change raised by the assignment below must not be written back into
            // Value, since the shown number is derived from it.
            this.SkipNextValueUpdate = true;
            // False means the subclass sets no limits, so the previous range is restored.
            if (!UnitChanging(u))
            {
                this.PART_UpDown.MinValue = OldMin;
                this.PART_UpDown.MaxValue = OldMax;
            }
            // Shows the unchanged Value converted into the new unit. An equal number raises no
            // up-down change, so the flag is cleared here too, or the next user edit would be lost.
            this.PART_UpDown.Value = this.Value.getInUnit(u);
            this.SkipNextValueUpdate = false;
            ValueMtx.ReleaseMutex();
            this.OnUnitChanged();
        }
        /// <summary>
        /// Placeholder parts let members work before a template is applied; OnApplyTemplate swaps
        /// in the template's own parts.
        /// </summary>
        protected ControlLib.NumericUpDown PART_UpDown = new NumericUpDown();
        protected System.Windows.Controls.Label PART_ROLabel = new System.Windows.Controls.Label();
        protected System.Windows.Controls.ComboBox PART_UnitBox = new System.Windows.Controls.ComboBox();
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            var template = this.GetTemplateChild("PART_UpDown") as NumericUpDown;
            if (null != template)
            {
                this.PART_UpDown = template;
                this.PART_UpDown.MinValue = Double.MinValue;
                this.PART_UpDown.MaxValue = Double.MaxValue;
                this.PART_UpDown.DecimalPlaces = 2;
                this.PART_UpDown.ThousandSeparator = "";
                this.PART_UpDown.ValueChanged += UpDown_ValueChanged;
            }
            var ro_template = this.GetTemplateChild("PART_ROLabel") as System.Windows.Controls.Label;
            if(null!=ro_template)
            {
                this.PART_ROLabel.Content = ro_template.Content;
                this.PART_ROLabel = ro_template;
            }
            //Fills the UnitBox with the right values
            var unitbox_template = this.GetTemplateChild("PART_UnitBox") as ComboBox;
            if (null != unitbox_template)
            {
                this.PART_UnitBox = unitbox_template;
                // Lists every value of U and starts on DefaultUnit, so subclasses must set
                // DefaultUnit before calling this method.
                this.PART_UnitBox.ItemsSource = System.Enum.GetValues(typeof(U));
                this.PART_UnitBox.SelectedValue = this.DefaultUnit;
                // Subscribing after the initial selection keeps that first selection from running
                // UnitBox_SelectionChanged.
                this.PART_UnitBox.SelectionChanged += UnitBox_SelectionChanged;
            }
            this.UpdateCtrlVisibility();
            // Synced after the parts are swapped, so the template's up-down and label show the
            // current Value.
            this.SyncFromValue();
        }
        /// <summary>
        /// On Read only mode, this hides the inner UpDown and otherway round
        /// </summary>
        private void UpdateCtrlVisibility()
        {
            // Read-only shows the label and hides and disables the up-down; Hidden keeps the
            // layout space.
            this.PART_ROLabel.Visibility = this.ReadOnly ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
            this.PART_UpDown.Visibility = this.ReadOnly ? System.Windows.Visibility.Hidden : System.Windows.Visibility.Visible;
            this.PART_UpDown.IsEnabled = !this.ReadOnly;
        }
        /// <summary>
        /// When the value of the UpDown changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void UpDown_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            ValueMtx.WaitOne();
            // User edits are written into Value; an update caused by a unit switch is skipped
            // once, and raises no ValueChanged.
            bool skipped = SkipNextValueUpdate;
            if (!skipped)
            {
                this.NumericValue = this.PART_UpDown.Value;
            }
            // Any accepted number clears the red out-of-range marking.
            this.PART_UpDown.Background = WhiteBrush;
            this.PART_UpDown.Foreground = BlackBrush;
            this.SkipNextValueUpdate = false;
            ValueMtx.ReleaseMutex();
            if (!skipped)
            {
                OnValueChanged();
            }
        }

        /// <summary>
        /// For inner Usage. sets the Displayed Value
        /// </summary>
        /// <param name="v"></param>
        protected void SetUpDownVal(double v)
        {
            // A value outside the current limits is not shown; the up-down keeps its old number
            // and turns red.
            if (v >= this.PART_UpDown.MinValue && v <= this.PART_UpDown.MaxValue)
            {
                this.PART_UpDown.Value = v;
                this.PART_UpDown.Background = WhiteBrush;
                this.PART_UpDown.Foreground = BlackBrush;
            }
            else
            {
                this.PART_UpDown.Background = RedBrush;
                this.PART_UpDown.Foreground = WhiteBrush;
            }
        }
        /// <summary>
        /// Gets called when the a Value has changed in the inner controll
        /// </summary>
        protected void OnValueChanged()
        {
            if (null != this.ValueChanged)
            {
                this.ValueChanged(this, new EventArgs());
            }
            if(null != this.PropertyChanged)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(VALUE_PROPERTY));
            }
        }
        /// <summary>
        /// Gets called if the unit in the inner controll changes
        /// </summary>
        protected void OnUnitChanged()
        {
            if (null != this.UnitChanged)
            {
                this.UnitChanged(this, new EventArgs());
            }
        }
        /// <summary>
        /// Called when the Unit Changes, could be used to set certain values
        /// (min,max etc.)
        /// </summary>
        /// <param name="curUnit"></param>
        /// <returns></returns>
        protected virtual bool UnitChanging(U curUnit) { return false; }

        /// <summary>
        /// Directly Displayes the data in a certain unit
        /// </summary>
        protected virtual double NumericValue
        {
            get
            {
                if (this.SelectedUnit.HasValue)
                {
                    return Value.getInUnit(this.SelectedUnit.Value);
                }
                return Value.getInDefaultUnit();
            }
            set
            {
                double oldVal = this.NumericValue;
                // An equal number is ignored, so pushing the same value back does not create a new
                // Value.
                if (oldVal != value)
                {
                    // Without a selected unit the edit is dropped.
                    if (this.SelectedUnit.HasValue)
                    {
                        // New builds a value in the selected unit; the Value setter also calls
                        // SyncFromValue.
                        this.Value = (T)this.Value.New(value, this.SelectedUnit.Value);
                        this.SyncFromValue();
                    }
                }
            }
        }
        /// <summary>
        /// Synchronises the Display with the Resulting Component
        /// </summary>
        protected void SyncFromValue()
        {
            double dispValue;
            if (this.SelectedUnit.HasValue)
            {
                dispValue = this.Value.getInUnit(this.SelectedUnit.Value);
            }
            else
            {
                dispValue = this.Value.getInDefaultUnit();
            }
            // Assigning only on a difference avoids raising the up-down's ValueChanged for an
            // unchanged number.
            if (this.PART_UpDown.Value != dispValue)
            {
                this.PART_UpDown.Value = dispValue;
            }
            // The label follows the up-down's decimal places and uses group separators; e.g. 2
            // places show 1234.5 as "1,234.50" under en-US.
            this.PART_ROLabel.Content = dispValue.ToString("N" + this.PART_UpDown.DecimalPlaces.ToString());
            this.PART_ROLabel.InvalidateVisual();
        }
    }
}
