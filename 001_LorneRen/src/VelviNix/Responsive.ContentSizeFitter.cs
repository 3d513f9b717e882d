using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

namespace VelviNix
{
    public partial class ResponsiveVerticalLayoutGroup : VerticalLayoutGroup, IResponsiveComponent
    {
        protected override void Awake()
        {
            base.Awake();

            ComponentSettingGetter getter = gameObject.GetComponent<ComponentSettingGetter>();
            if (getter)
            {
                setting = getter.extraSetting.Deserialize<Setting>();

                if (setting == null)
                {
                    Debug.LogError("htmlparse error - " + getter.extraSetting);
                }
                else
                    UpdateResponsiveSettings();
            }
        }

        public void UpdateResponsiveSettings()
        {
            setting?.Apply(this, DisableAutoResponsive);
        }

        [System.Serializable]
        private partial class Setting : VelviNix.Setting<VerticalLayoutGroup>
        {
            protected override IEnumerable<SetValue<VerticalLayoutGroup>> SetValues
            {
                get
                {
                    if (setTop != null)
                        yield return setTop;
                    if (setSpacing != null)
                        yield return setSpacing;
                }
            }

            [System.Serializable]
            private partial class SetTop : SetValue<VerticalLayoutGroup>
            {
                /// <summary>
                /// Changes the padding object in place, which any other layout group sharing that
                /// RectOffset will also see.
                /// </summary>
                protected override void Setter(VerticalLayoutGroup target) => target.padding.top = Value;
            }

            [System.Serializable]
            private partial class SetSpacing : SetValue<VerticalLayoutGroup>
            {
                protected override void Setter(VerticalLayoutGroup target) => target.spacing = Value;
            }
        }
    }
}
