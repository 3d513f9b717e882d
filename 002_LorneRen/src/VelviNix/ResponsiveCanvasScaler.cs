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
    /// <summary> iOS端末での解像度などを元に、Scaleを調整を行うためのクラス。 </summary>
    public class ResponsiveCanvasScaler : CanvasScaler, IResponsiveComponent
    {
        [SettingGroupAttribute]
        [SerializeField] SettingGroup _settingGroup;

        protected override void Awake()
        {
            // The base Awake runs first, then the settings for the current aspect ratio are
            // applied once here; a later screen change needs an explicit call to
            // UpdateResponsiveSettings.
            base.Awake();
            UpdateResponsiveSettings();
        }

        /// <summary> 画面の比率に応じて、調整を行います。 </summary>
        public void UpdateResponsiveSettings()
        {
            // With no setting group assigned, the scaler keeps the values set in the inspector.
            _settingGroup?.Apply(this);
        }

        /// <summary>
        /// A concrete non-generic subclass, so that Unity can serialize the group in the inspector.
        /// </summary>
        [Serializable]
        class SettingGroup : SettingGroup<CanvasScaler, Setting> { }
        
        
        [Serializable]
        class Setting : VelviNix.Setting<CanvasScaler>
        {
            [SerializeField] 
            private SetReferenceResolution ReferenceResolution;
            
            [SerializeField] 
            private SetMatchWidthOrHeight MatchWidthOrHeight;
            
            /// <summary>
            /// Each value is applied in the order yielded here: the reference resolution first,
            /// then the match weight.
            /// </summary>
            protected override IEnumerable<SetValue<CanvasScaler>> SetValues
            {
                get
                {
                    yield return ReferenceResolution;
                    yield return MatchWidthOrHeight;
                }
            }

            
            [Serializable]
            class SetReferenceResolution : SetValue<CanvasScaler>
            {
                [SerializeField] 
                private Vector2 Value;
                protected override void Setter(CanvasScaler target)
                {
                    target.referenceResolution = this.Value;
                }
            }
            
            [Serializable]
            class SetMatchWidthOrHeight : SetValue<CanvasScaler>
            {
                /// <summary>
                /// 0 matches the width only, 1 matches the height only, and values in between blend
                /// the two.
                /// </summary>
                [Range(0f, 1f)]
                [SerializeField] 
                private float Value;
                protected override void Setter(CanvasScaler target)
                {
                    target.matchWidthOrHeight = this.Value;
                }
            }
        }
    }
}
