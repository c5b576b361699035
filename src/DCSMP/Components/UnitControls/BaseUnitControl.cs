using System;
using System.Windows;
using System.Windows.Controls;

namespace DCSMP.Components.UnitControls
{
    /// <summary>
    /// The Base UnitControl (like a component folder)
    /// </summary>
    [TemplatePart(Name = "PART_UpDown", Type = typeof(ControlLib.NumericUpDown))]
    [TemplatePart(Name = "PART_ROLabel", Type = typeof(Label))]
    [TemplatePart(Name = "PART_UnitBox", Type = typeof(ComboBox))]
    public class BaseUnitControl : UserControl
    {
        /// <summary>
        /// Standard Constructor
        /// </summary>
        public BaseUnitControl()
        {
        }
    }
}
