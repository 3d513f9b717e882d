using System;
using System.Collections.Generic;
using Newtonsoft.Json;
#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;
using UnityEngine.UI;


namespace VelviNix
{
    /// <summary> iOS端末での解像度などを元に、レイアウトを調整を行うためのクラス。 </summary>
    public class ResponsiveVerticalLayoutGroup : VerticalLayoutGroup, IResponsiveComponent
    {
        [SettingGroupAttribute]
        [SerializeField] SettingGroup _settingGroup;

        protected override void Awake()
        {
            base.Awake();
            // The base Awake must run before the settings are applied, so the layout group is
            // initialised first.
            UpdateResponsiveSettings();
        }

        /// <summary> 画面の比率に応じて、調整を行います。 </summary>
        public void UpdateResponsiveSettings()
        {
            _settingGroup?.Apply(this);
        }

        /// <summary>
        /// A non-generic subclass, so that Unity can serialize it.
        /// </summary>
        [Serializable]
        class SettingGroup : SettingGroup<VerticalLayoutGroup, Setting> { }
        
        
        [Serializable]
        class Setting : VelviNix.Setting<VerticalLayoutGroup>
        {
            [SerializeField] 
            private SetTop Top;

            [SerializeField] 
            private SetSpacing Spacing;
            
            protected override IEnumerable<SetValue<VerticalLayoutGroup>> SetValues
            {
                get
                {
                    yield return Top;
                    yield return Spacing;
                }
            }

            
            [Serializable]
            class SetTop : SetValue<VerticalLayoutGroup>
            {
                [SerializeField] 
                private int Value;
                protected override void Setter(VerticalLayoutGroup target)
                {
                    // Only the top padding changes; the left, right and bottom padding keep their
                    // inspector values.
                    target.padding.top = this.Value;
                }
            }
            
            [Serializable]
            class SetSpacing : SetValue<VerticalLayoutGroup>
            {
                [SerializeField] 
                private float Value;
                protected override void Setter(VerticalLayoutGroup target)
                {
                    // The spacing between children, in the same units as the padding.
                    target.spacing = this.Value;
                }
            }
        }
    }
}
