/*
 * Applies a stored layout to this object's RectTransform when it wakes and whenever
 * UpdateResponsiveSettings is called again. The layout comes from a referenced RectTransform whose
 * pivot, anchors, anchored position and size are copied.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace VelviNix
{
    /// <summary>
    /// The required RectTransform keeps the cast in UpdateResponsiveSettings from giving null.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class ResponsiveRectTransform : MonoBehaviour, IResponsiveComponent
    {
        [SettingGroupAttribute]
        [SerializeField] SettingGroup _settingGroup;
        
        private void Awake()
        {
            UpdateResponsiveSettings();
        }

        /// <summary> 画面の比率に応じて、調整を行います。 </summary>
        public void UpdateResponsiveSettings()
        {
            // With no group assigned, the RectTransform keeps its inspector values.
            _settingGroup?.Apply(transform as RectTransform);
        }

        /// <summary>
        /// A non-generic subclass, so that Unity can serialize the group.
        /// </summary>
        [Serializable]
        class SettingGroup : SettingGroup<RectTransform, Setting> { }
        
        
        [Serializable]
        class Setting : VelviNix.Setting<RectTransform>
        {
            [SerializeField] 
            private SetRefValues RefValues;
            
            protected override IEnumerable<SetValue<RectTransform>> SetValues
            {
                get
                {
                    yield return RefValues;
                }
            }

            
            [Serializable]
            class SetRefValues : SetValue<RectTransform>
            {
                [SerializeField] 
                private RectTransform Value;
                protected override void Setter(RectTransform target)
                {
                    // An unassigned or destroyed reference leaves the target unchanged.
                    if (Value == null) return;
                    
                    target.pivot = Value.pivot; 
                    target.anchorMin = Value.anchorMin;
                    target.anchorMax = Value.anchorMax;
                    target.anchoredPosition = Value.anchoredPosition;
                    target.sizeDelta = Value.sizeDelta;
                }
            }
        }
    }
}
