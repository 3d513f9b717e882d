/*
 * Chooses and applies per-device settings to a component. A SettingGroup holds one Setting per
 * device case, and Apply picks one. The chosen Setting passes the target to each of its SetValue
 * entries, which write their values when enabled or when the default is applied.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace VelviNix
{
    /// <summary>
    /// Picks the setting for the running device: iPhone X, then iPad, then AspectRatios[i] for
    /// DeviceInfo.AspectRatioType i, each only when Enabled, else Default.
    /// </summary>
    public abstract class SettingGroup<TTarget, TSetting>
        where TTarget : Component
        where TSetting : Setting<TTarget>, new()
    {
        public TSetting Default;
        public List<TSetting> AspectRatios = new List<TSetting>();
        public TSetting IPhoneX;
        public TSetting IPad;

        public void Apply(TTarget target)
        {
            if (IPhoneX != null && IPhoneX.Enabled && DeviceInfo.IsIPhoneX)
                IPhoneX.Apply(target, false);
            else if (IPad != null && IPad.Enabled && DeviceInfo.IsIPad)
                IPad.Apply(target, false);
            else
            {
                var i = (int)DeviceInfo.AspectRatio;
                // An index past the list or a disabled entry falls through to Default; for
                // example, three entries and index 4 give Default.
                if (i < AspectRatios.Count && AspectRatios[i].Enabled)
                {
                    AspectRatios[i].Apply(target, false);
                    return;
                }
                // Default passes true, so all of its values are written. The other branches pass
                // false, so only their enabled values are written and the rest are left as they
                // were.
                Default.Apply(target, true);
            }
        }
    }

    public abstract class Setting<T> where T : Component
    {
        public bool Enabled;
        internal DeviceInfo.AspectRatioType AspectRatio;
        internal bool PortraitMode;

        /// <summary>
        /// The sequence is enumerated afresh on each Apply, in the order the subclass yields it.
        /// </summary>
        protected abstract IEnumerable<SetValue<T>> SetValues { get; }

        public void Apply(T target, bool isDefault)
        {
            foreach (SetValue<T> setValue in SetValues)
                setValue.Apply(target, isDefault);
        }
    }

    public abstract class SetValue<T> where T : Component
    {
        public bool Enabled;

        protected abstract void Setter(T target);

        /// <summary>
        /// A default value always applies; any other only when Enabled.
        /// </summary>
        public void Apply(T target, bool isDefault)
        {
            if (isDefault || Enabled)
                Setter(target);
        }
    }
}
