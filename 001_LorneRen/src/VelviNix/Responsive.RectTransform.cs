using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace VelviNix
{
    [RequireComponent(typeof(RectTransform))]
    public partial class ResponsiveRectTransform : MonoBehaviour, IResponsiveComponent
    {
        public void UpdateResponsiveSettings()
        {
            // No null check here, so this must only run on objects that carry a
            // ComponentSettingGetter.
            ComponentSettingGetter getter = gameObject.GetComponent<ComponentSettingGetter>();
            VelviNix.Setting<RectTransform> setting = getter.extraSetting.Deserialize<Setting>();
            if (setting != null)
                setting.Apply(GetComponent<RectTransform>(), DisableAutoResponsive);
            else
                UnityEngine.Debug.LogError("setting is null");
        }

        [System.Serializable]
        private partial class Setting : VelviNix.Setting<RectTransform>
        {
            protected override IEnumerable<SetValue<RectTransform>> SetValues
            {
                get { if (setRefValues != null) yield return setRefValues; }
            }

            [System.Serializable]
            private partial class SetRefValues : SetValue<RectTransform>
            {
                protected override void Setter(RectTransform target)
                {
                    // Anchors and pivot are set before position and size because anchoredPosition
                    // and sizeDelta are measured relative to them.
                    target.anchorMin = Anchor.anchorMin;
                    target.anchorMax = Anchor.anchorMax;
                    target.pivot = Anchor.pivot;

                    target.anchoredPosition = Anchor.anchoredPosition;
                    target.localScale = Anchor.localScale;
                    target.sizeDelta = Anchor.sizeDelta;
                }
            }
        }
    }
}
