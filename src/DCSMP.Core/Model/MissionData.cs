/*
 * Keeps the mission's phases in order and funnels changes from each phase and from its loadout
 * into one MissionDataChanged event, so listeners watch the list instead of each phase. A phase
 * inserted after the first one without a loadout gets a new Loadout built from the previous
 * phase's. Insert, replace and remove keep the handlers attached only to phases held in the list.
 */
using DCSMP.DB.Units;
using System;
using System.ComponentModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DCSMP.Model
{
    public class MissionData : BindingList<MissionPhaseData>
    {
        public delegate void MissionDataChangedHandler(object sender, MissionDataChangedArgs e);
        public event MissionDataChangedHandler MissionDataChanged;

        /// <summary>
        /// A later phase inherits its loadout from the phase before it; the first phase keeps
        /// whatever loadout it brings.
        /// </summary>
        protected override void InsertItem(int index, MissionPhaseData item)
        {
            if( index != 0)
            {
                MissionPhaseData priorItem = this[index - 1];
                if (item.Loadout == null)
                {
                    item.Loadout = new Loadout(priorItem.Loadout);
                }
            }
            item.PropertyChanged += Item_PropertyChanged;
            item.Loadout.LoadoutChanged += Loadout_LoadoutChanged;
            base.InsertItem(index, item);

        }

        /// <summary>
        /// Handlers are detached after the base removal, so a removed phase stops reporting through
        /// this list.
        /// </summary>
        protected override void RemoveItem(int index)
        {
            MissionPhaseData old = this[index];
            if(old != null)
            {
                base.RemoveItem(index);
            }
            if (old != null)
            {
                old.PropertyChanged -= Item_PropertyChanged;
                old.Loadout.LoadoutChanged -= Loadout_LoadoutChanged;
            }

        }

        /// <summary>
        /// Moves both subscriptions from the replaced phase to the new one; a new phase without a
        /// loadout gets no loadout handler.
        /// </summary>
        protected override void SetItem(int index, MissionPhaseData item)
        {
            MissionPhaseData old = this[index];
            base.SetItem(index, item);
            if (old != null)
            {
                old.PropertyChanged -= Item_PropertyChanged;
                old.Loadout.LoadoutChanged -= Loadout_LoadoutChanged;
            }
            if (item != null)
            {
                item.PropertyChanged += Item_PropertyChanged;
                if (item.Loadout != null)
                {
                    item.Loadout.LoadoutChanged += Loadout_LoadoutChanged;
                }
            }
        }

        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            MissionDataChanged?.Invoke(this, new MissionDataChangedArgs((MissionPhaseData)sender, e));          
        }

        /// <summary>
        /// Matches the sender against each phase's loadout by reference and reports the first
        /// owning phase as a change to its Loadout property.
        /// </summary>
        private void Loadout_LoadoutChanged(object sender, EventArgs e)
        {
            foreach(MissionPhaseData item in Items)
            {
                if(item.Loadout == sender)
                {
                    MissionDataChanged?.Invoke(this, new MissionDataChangedArgs(item, new PropertyChangedEventArgs("Loadout")));
                    return;
                }
            }

        }

    }
    public class MissionDataChangedArgs : EventArgs
    {
        public MissionDataChangedArgs(MissionPhaseData phase, PropertyChangedEventArgs property)
        {
            Phase = phase;
            Property = property;
        }

        public MissionPhaseData Phase { get; set; }
        public PropertyChangedEventArgs Property { get; set; }
    }
}
