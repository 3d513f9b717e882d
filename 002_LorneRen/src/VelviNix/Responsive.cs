using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace VelviNix
{
    /// <summary>
    /// Overrides the values of sibling components by aspect ratio. Each override is an inactive
    /// GameObject named "width:height" under _overrideParent that holds one component of each
    /// target's type; the one nearest the screen's ratio is copied onto the targets.
    /// </summary>
    public class Responsive : MonoBehaviour
    {
        [SerializeField] private List<Component> _targets = new List<Component>();
        [SerializeField] private Transform _overrideParent;
        [SerializeField] private float _lastAspectRatio;
        [SerializeField] private GameObject _lastOverride;

        public IEnumerable<(int width, int height, GameObject value)> GetOverrides()
        {
            if (_overrideParent == null) yield break;
            foreach (Transform child in _overrideParent)
            {
                var size = child.name.Split(':');
                if (size.Length == 2 && int.TryParse(size[0], out var width) && int.TryParse(size[1], out var height))
                    yield return (width, height, child.gameObject);
            }
        }

        /// <summary>
        /// Copies the override's values onto the targets.
        /// </summary>
        public void ReadOverride(GameObject source)
        {
            foreach (var (target, stored) in Pairs(source))
                ComponentCopy.Copy(stored, target);
        }

        /// <summary>
        /// Copies the targets' values onto the override.
        /// </summary>
        public void WriteOverride(GameObject destination)
        {
            foreach (var (target, stored) in Pairs(destination))
                ComponentCopy.Copy(target, stored);
        }

        private IEnumerable<(Component target, Component stored)> Pairs(GameObject go) =>
            _targets.Where(t => t != null)
                    .Select(t => (t, go.GetComponent(t.GetType())))
                    .Where(p => p.Item2 != null);

        private void Update()
        {
            var ratio = (float)Screen.width / Screen.height;
            if (ratio == _lastAspectRatio) return;
            _lastAspectRatio = ratio;
            _lastOverride = GetOverrides().OrderBy(o => Math.Abs((float)o.width / o.height - ratio))
                                          .Select(o => o.value)
                                          .FirstOrDefault();
            if (_lastOverride != null) ReadOverride(_lastOverride);
        }
    }
}
