using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

namespace VelviNix
{
    public partial class ResponsiveCanvasScaler : CanvasScaler, IResponsiveComponent
    {
        protected override void Awake()
        {
            base.Awake();

            // Replaces only the untouched default reference resolution, and only in the editor, so
            // scenes set up by hand keep their values.
            if (!Application.isPlaying && uiScaleMode == ScaleMode.ScaleWithScreenSize && referenceResolution == new Vector2(800, 600))
            {
                referenceResolution = new Vector2(1920, 1080);
                matchWidthOrHeight = 1.0f;
            }

            ComponentSettingGetter getter = gameObject.GetComponent<ComponentSettingGetter>();
            if (getter)
            {
                // The per-component settings come from the getter's extra setting; with no getter
                // the scaler keeps its own values.
                setting = getter.extraSetting.Deserialize<Setting>();
                if (setting != null)
                    UpdateResponsiveSettings();
                else
                    UnityEngine.Debug.LogError("setting is null");
            }
        }

        public void UpdateResponsiveSettings()
        {
            setting?.Apply(this, DisableAutoResponsive);
        }

        [System.Serializable]
        private partial class Setting : VelviNix.Setting<CanvasScaler>
        {
            protected override IEnumerable<SetValue<CanvasScaler>> SetValues
            {
                get
                {
                    // Unset entries are skipped so only the values given in the setting are
                    // overwritten.
                    if (setReferenceResolution != null)
                        yield return setReferenceResolution;
                    if (setMatchWidthOrHeight != null)
                        yield return setMatchWidthOrHeight;
                }
            }

            [System.Serializable]
            private partial class SetReferenceResolution : SetValue<CanvasScaler>
            {
                protected override void Setter(CanvasScaler target) => target.referenceResolution = Resolution;
            }

            [System.Serializable]
            private partial class SetMatchWidthOrHeight : SetValue<CanvasScaler>
            {
                protected override void Setter(CanvasScaler target) => target.matchWidthOrHeight = Value;
            }
        }
    }
}
