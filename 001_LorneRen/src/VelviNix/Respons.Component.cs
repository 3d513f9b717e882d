using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace VelviNix
{
    /// <summary>
    /// Picks the setting for the running device: iPhone X, then iPad, then the first matching
    /// aspect ratio and orientation, else Default.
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
            if (IPhoneX != null && DeviceInfo.IsIPhoneX)
                IPhoneX.Apply(target, false);
            else if (IPad != null && DeviceInfo.IsIPad)
                IPad.Apply(target, false);
            else
            {
                foreach (TSetting aspectRatioSetting in AspectRatios)
                {
                    if (aspectRatioSetting.AspectRatio == DeviceInfo.AspectRatio &&
                        aspectRatioSetting.PortraitMode == DeviceInfo.PortraitMode)
                    {
                        aspectRatioSetting.Apply(target, false);
                        return;
                    }
                }
                // Default is used with no null check, so it must always be set.
                Default.Apply(target, true);
            }
        }
    }

    public abstract class Setting<T> where T : Component
    {
        internal DeviceInfo.AspectRatioType AspectRatio;
        internal bool PortraitMode;

        protected abstract IEnumerable<SetValue<T>> SetValues { get; }

        public void Apply(T target, bool isDefault)
        {
            foreach (SetValue<T> setValue in SetValues)
                setValue.Apply(target, isDefault);
        }
    }

    public abstract class SetValue<T> where T : Component
    {
        protected abstract void Setter(T target);

        /// <summary>
        /// The isDefault flag is accepted but not used; every setter runs the same way.
        /// </summary>
        public void Apply(T target, bool isDefault)
        {
            Setter(target);
        }
    }
}
