/*
 * Binds an aircraft's station boxes to the station entries of the mission planner's takeoff
 * loadout and manages named preset loadouts. A derived control supplies the station ids, the boxes
 * and the fuel, preset and button controls. On load, the preset combo box is filled from the
 * aircraft's default loadouts and RebindData wires every box. Edits then flow back through
 * Box_StationChanged, which looks the box up in slsc, recomputes drag index and weight, and marks
 * the loadout dirty. The preset handlers copy ordnance data between the selected preset and the
 * takeoff loadout, and save the aircraft's presets after changing them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using ControlLib;
using DCSMP.Applications.MissionPlanner;
using DCSMP.DB;
using static DCSMP.DB.AircraftDB;
using DCSMP.DB.Units;
using DCSMP.Model;
using DCSMPControls.Components;
using Microsoft.Win32;

namespace DCSMP.Components
{
    public abstract class BaseLoadoutControl : UserControl, MissionPlannerPanel
    {
        /// <summary>
        /// Mission planner whose State holds the aircraft and the takeoff loadout; when it is null,
        /// loading and RebindData do nothing.
        /// </summary>
        protected MissionPlanner MP;
        /// <summary>
        /// Fuel amount kept as a whole number from the fuel slider or up-down; the cast truncates,
        /// so 1234.7 becomes 1234.
        /// </summary>
        protected int FuelRequired;
        /// <summary>
        /// Station boxes, index-aligned with StationIds; a null entry is skipped during setup.
        /// </summary>
        protected StationControl[] Stations;
        /// <summary>
        /// Partner box for each entry of Stations at the same index, or null where that station has
        /// no partner.
        /// </summary>
        protected StationControl[] MatchingStations;
        /// <summary>
        /// Match buttons at the same indexes as MatchingStations; stMatch_Click finds its station
        /// from the button's position here.
        /// </summary>
        protected Button[] MatchingBtns;
        /// <summary>
        /// Set when a station changes outside a preset load; while set, choosing a preset first
        /// asks before overwriting.
        /// </summary>
        protected bool _LoadoutDirty = false;
        /// <summary>
        /// True only while a preset is being copied in, so the resulting station events neither
        /// clear the preset selection nor set the dirty flag.
        /// </summary>
        protected bool _LoadoutLoading = false;

        protected BaseLoadoutControl(MissionPlanner mp)
        {
            MP = mp;
            Loaded += BaseLoadoutControl_Loaded;
        }

        protected abstract string[] StationIds { get; }

        protected abstract Slider FuelSliderComponent { get; }
        protected abstract NumericUpDown FuelUpDownComponent { get; }
        protected abstract ComboBox DefaultLoadsCBControl { get; }
        protected abstract Button SaveBtnControl { get; }
        protected abstract Button DelBtnControl { get; }

        private void BaseLoadoutControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (MP == null) return;

            // Presets are shown by their Name property.
            DefaultLoadsCBControl.ItemsSource = MP.State.ThisAircraft.DefaultLoadouts;
            DefaultLoadsCBControl.DisplayMemberPath = "Name";

            RebindData();
        }

        public abstract void UpdateFromLoadout(Loadout l);

        protected void UpdateData()
        {
            // Relies on Stations, MatchingStations and MatchingBtns sharing indexes; a station
            // with no partner is left alone.
            for (int i = 0; i < MatchingStations.Length; i++)
            {
                if (MatchingStations[i] != null)
                {
                    CheckItemsAndEnable(Stations[i], MatchingStations[i], MatchingBtns[i]);
                }
            }
        }

        /// <summary>
        /// Returns the lower half of a unit image from the DCS mission editor folder, or null when
        /// neither registry key exists or loading fails.
        /// </summary>
        protected BitmapSource LoadDCSImage(string name)
        {
            try
            {
                RegistryKey DCSKey = Registry.CurrentUser.OpenSubKey(@"Software\Eagle Dynamics\DCS World");
                // The first key is tried before the OpenBeta one, so a machine with both uses the
                // first install's Path.
                if (DCSKey == null) DCSKey = Registry.CurrentUser.OpenSubKey(@"Software\Eagle Dynamics\DCS World OpenBeta");
                if (DCSKey != null)
                using (DCSKey)
                {
                  BitmapImage bitmapImage = new BitmapImage(new Uri(DCSKey.GetValue("Path") + @"\MissionEditor\data\images\Loadout\Units\" + name));
                  // Takes a strip as wide as the image from the vertical middle down; a 200×100
                  // image gives the rectangle (0, 50, 200, 50).
                  return new CroppedBitmap(bitmapImage, new Int32Rect(0, bitmapImage.PixelHeight / 2, bitmapImage.PixelWidth, bitmapImage.PixelHeight / 2));
                }
            }
            catch (Exception e)
            {
              // Any failure, including a missing file or a malformed path, is written to the
              // console and falls through to return null.
              Console.WriteLine("Unable to find DCS files: " + e);
            }

            return null;
        }

        /// <summary>
        /// Can run again for the same box, so the handler on the loadout it showed before is
        /// removed first and is not attached twice.
        /// </summary>
        protected void SetupStationBox(StationControl box, string station_id)
        {
            if (box.StationLoadout != null)
            {
                box.StationLoadout.PropertyChanged -= Box_StationChanged;
            }

            Aircraft ac = MP.State.ThisAircraft;
            // Offers only visible stores whose station list includes this station id.
            List<Ordnance> ostores = (from store in ac.Stores.Values
                where store.Stations.Contains(station_id) && store.Visible
                select store).ToList();
            StationLoadout sl = MP.State.TakeoffData.Loadout.Stations[station_id];
            box.ItemsSource = ostores;
            box.StationLoadout = sl;
            box.WeightUnit = ac.DefaultWeightUnit;
            // Records which box shows this loadout so Box_StationChanged can find it from the
            // event sender.
            slsc[sl] = box;
            sl.PropertyChanged += Box_StationChanged;
            RecalcWDI(box, station_id);
        }

        /// <summary>
        /// Reverse lookup from a station's loadout to its box; entries are overwritten on each
        /// rebind but never removed.
        /// </summary>
        protected Dictionary<StationLoadout, StationControl> slsc = new Dictionary<StationLoadout, StationControl>();

        protected void Box_StationChanged(object sender, EventArgs args)
        {
            StationLoadout sl = sender as StationLoadout;
            Aircraft ac = MP.State.ThisAircraft;

            // Throws if the sender was never registered through SetupStationBox.
            StationControl stationControl = slsc[sl];
            int stationIndex = Array.IndexOf(Stations, stationControl);
            if (stationIndex < 0) return;

            string station_id = StationIds[stationIndex];
            Station station = ac.Stations[station_id];

            RecalcWDI(stationControl, station_id);

            // Stations "1" and "9" are recomputed together, so a change to either also refreshes
            // the other's box at index 8 or 0.
            if (station.Id.Equals("1"))
            {
                RecalcWDI(Stations[8], "9");
            }
            else if (station.Id.Equals("9"))
            {
                RecalcWDI(Stations[0], "1");
            }

            if (!_LoadoutLoading)
            {
                // Drops the preset selection, because the loadout no longer matches the chosen
                // preset.
                DefaultLoadsCBControl.SelectedIndex = -1;
                _LoadoutDirty = true;
            }
        }

        protected void RecalcWDI(StationControl sc, string sid)
        {
            // Both values come from the mission planner, with 0 as the first argument, and are
            // stored on the box for display.
            sc.DI = MP.GetDI(0, sid);
            sc.Weight = MP.CalcWeight(0, sid);
        }
        
        private void CheckItemsAndEnable(StationControl src, StationControl dst, Control ctrl)
        {
            // The match button is enabled only when the partner box offers the ordnance currently
            // on the source station.
            ctrl.IsEnabled = dst.Items.Contains(src.StationLoadout.Ordnance);
        }

        private void SyncStation(StationControl src, StationControl dst)
        {
            // Copies ordnance id, unit count and fuel only when the partner accepts that ordnance;
            // otherwise the click changes nothing.
            if (dst.Items.Contains(src.StationLoadout.Ordnance))
            {
                dst.StationLoadout.OrdnanceId = src.StationLoadout.OrdnanceId;
                dst.StationLoadout.UnitsLoaded = src.StationLoadout.UnitsLoaded;
                dst.StationLoadout.Fuel = src.StationLoadout.Fuel;
            }
        }

        protected void stMatch_Click(object sender, RoutedEventArgs e)
        {
            int stationIndex = Array.IndexOf(MatchingBtns, sender);
            if (stationIndex < 0) return;

            StationControl src = Stations[stationIndex];
            StationControl dst = MatchingStations[stationIndex];

            SyncStation(src, dst);
        }

        protected abstract void UpdateTanks();

        private void FuelSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The slider and the up-down mirror each other, and both recompute tank fuel through
            // the derived UpdateTanks.
            FuelRequired = (int) FuelSliderComponent.Value;
            FuelUpDownComponent.Value = FuelRequired;
            UpdateTanks();
        }

        private void FuelUpDown_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            FuelRequired = (int) FuelUpDownComponent.Value;
            FuelSliderComponent.Value = FuelRequired;
            UpdateTanks();
        }

        public void RebindData()
        {
            if (MP != null)
            {
                // The fuel handlers are detached while boxes are rebound and reattached
                // afterwards, and removing first keeps them from piling up over repeated calls.
                FuelUpDownComponent.ValueChanged -= FuelUpDown_ValueChanged;
                FuelSliderComponent.ValueChanged -= FuelSlider_ValueChanged;

                for (int i = 0; i < StationIds.Length; i++)
                {
                    if (Stations[i] != null)
                        SetupStationBox(Stations[i], StationIds[i]);
                }

                FuelUpDownComponent.ValueChanged += FuelUpDown_ValueChanged;
                FuelSliderComponent.ValueChanged += FuelSlider_ValueChanged;
                // Match buttons are refreshed and the loadout pushed into the view only after
                // every box has its new StationLoadout.
                UpdateData();
                UpdateFromLoadout(MP.State.TakeoffData.Loadout);
            }
        }

        protected void DefaultLoadsCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Buttons are refreshed even on deselection, so Save and Delete go disabled when
            // nothing is selected.
            UpdateButtonsDefLoadout();

            if (DefaultLoadsCBControl.SelectedIndex < 0) return;

            if (_LoadoutDirty && (MessageBox.Show("Loadout has been modified, do you really want to overwite it with user defined one?", "Loadout", MessageBoxButton.YesNo, MessageBoxImage.Exclamation)) != MessageBoxResult.Yes)
            {
                // Declining the prompt clears the selection and keeps the current loadout.
                DefaultLoadsCBControl.SelectedIndex = -1;
                return;
            }

            _LoadoutLoading = true;
            // Station property events raised by this copy arrive while _LoadoutLoading is true.
            MP.State.TakeoffData.Loadout.CopyOrdnanceDataFrom((Loadout)DefaultLoadsCBControl.SelectedItem);
            _LoadoutLoading = false;
        }

        private void UpdateButtonsDefLoadout()
        {
            DefaultLoadout dl = (DefaultLoadout)DefaultLoadsCBControl.SelectedItem;
            // The short-circuit keeps a null item from being read when nothing is selected;
            // read-only presets can be neither saved nor deleted.
            SaveBtnControl.IsEnabled = DefaultLoadsCBControl.SelectedIndex >= 0 && !dl.IsReadOnly;
            DelBtnControl.IsEnabled = DefaultLoadsCBControl.SelectedIndex >= 0 && !dl.IsReadOnly;
        }

        protected void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            if (DefaultLoadsCBControl.SelectedIndex < 0) return;

            if ((MessageBox.Show("Do you really want to overwite the user defined loadout with current loadout?", "Loadout", MessageBoxButton.YesNo, MessageBoxImage.Exclamation)) != MessageBoxResult.Yes) return;

            Aircraft ac = MP.State.ThisAircraft;
            ((Loadout)DefaultLoadsCBControl.SelectedItem).CopyOrdnanceDataFrom(MP.State.TakeoffData.Loadout);
            ac.SaveDefaultLoadouts();
        }

        protected void DelBtn_Click(object sender, RoutedEventArgs e)
        {
            if (DefaultLoadsCBControl.SelectedIndex < 0) return;

            if ((MessageBox.Show("Do you really want to delete the user defined loadout?", "Loadout", MessageBoxButton.YesNo, MessageBoxImage.Exclamation)) != MessageBoxResult.Yes) return;

            Aircraft ac = MP.State.ThisAircraft;
            DefaultLoadout dl = (DefaultLoadout)DefaultLoadsCBControl.SelectedItem;
            // The selection is cleared before removal, so the combo box no longer points at the
            // preset being removed.
            DefaultLoadsCBControl.SelectedIndex = -1;
            ac.DefaultLoadouts.Remove(dl);
            ac.SaveDefaultLoadouts();
        }

        protected void NewBtn_Click(object sender, RoutedEventArgs e)
        {
            InputDialog dlg;
            // Keeps asking until a non-empty, unused name is given or the dialog is closed without
            // OK.
            while (true)
            {
                dlg = new InputDialog("Please enter the profile name", "NEW PROFILE");

                bool? result = dlg.ShowDialog();

                if (result == true)
                {
                    Aircraft ac = MP.State.ThisAircraft;

                    // Surrounding spaces are removed, and the duplicate check below compares names
                    // case-sensitively.
                    string profileName = dlg.Answer.Trim();

                    if (profileName.Length == 0)
                    {
                        MessageBox.Show("Profile name cannot be empty", "Loadout", MessageBoxButton.OK, MessageBoxImage.Hand);
                        e.Handled = true;
                        continue;
                    }

                    bool exists = false;
                    foreach (DefaultLoadout dloadout in ac.DefaultLoadouts)
                    {
                        if (dloadout.Name.Equals(profileName))
                        {
                            MessageBox.Show("Profile '" + profileName + "' already exists", "Loadout", MessageBoxButton.OK, MessageBoxImage.Hand);
                            e.Handled = true;
                            exists = true;
                        }
                    }

                    if (exists) continue;

                    DefaultLoadout nl = new DefaultLoadout(MP.State.TakeoffData.Loadout, profileName);
                    ac.DefaultLoadouts.Add(nl);
                    // The dirty flag is cleared before selecting the new preset, so the selection
                    // handler finds no unsaved change to warn about.
                    _LoadoutDirty = false;
                    DefaultLoadsCBControl.SelectedItem = nl;
                    ac.SaveDefaultLoadouts();
                }
                break;
            }
        }
    }
}
