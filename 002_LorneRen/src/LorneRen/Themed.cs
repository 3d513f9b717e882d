/*
 * Components that take colors, sprites and fonts from a Theme and write them onto a UI component
 * reached through Target. Each subclass overrides ApplyTheme, reads its serialized slot references
 * through Theme's lookup helpers and assigns the results. ThemedGraphic<T> sets the color and is
 * the base for the text and toggle variants, which call it first and then add fonts or toggle
 * handling. ThemeCast applies an IThemed object to a component of a chosen type found under the
 * theme, and the context menu items hand this object or the whole scene to ThemeMeta.ApplyTheme.
 */
using VelveRia;
using UnityEngine;
using UnityEngine.UI;

namespace LorneRen
{
    public static class IThemedExtensions
    {
        /// <summary>
        /// Looks for a TTheme component on the theme's object or its children and applies it only
        /// when found; the result tells whether it was applied.
        /// </summary>
        public static bool ThemeCast<TTheme>(this IThemed<TTheme> themed, Theme theme)
            where TTheme : MonoBehaviour
        {
            var t = theme.GetComponentInChildren<TTheme>();
            if (t != null)
            {
                themed.ApplyTheme(t);
                return true;
            }

            return false;
        }
    }

    public abstract class Themed : MonoBehaviour, IThemed
    {
        public abstract void ApplyTheme(Theme theme);

        /// <summary>
        /// Shows up as an entry in this component's context menu in the Unity editor.
        /// </summary>
        [ContextMenu("Reapply Theme to Self")]
        private void ReapplyThemeToSelf()
        {
            ThemeMeta.ApplyTheme(gameObject);
        }

        [ContextMenu("Reapply Theme to Scene")]
        private void ReapplyThemeToAll()
        {
            ThemeMeta.ApplyTheme();
        }
    }

    public abstract class ThemedComponent<T> : Themed where T : Component
    {
        private T _target;
        protected T Target => this.Cached(ref _target);
    }

    [DisallowMultipleComponent]
    public abstract class ThemedGraphic<T> : ThemedComponent<T> where T : Graphic
    {
        [SerializeField] protected ThemeColor _color;

        /// <summary>
        /// Stores the new slot first so that the ApplyTheme call through ThemeMeta reads it.
        /// </summary>
        public virtual void UpdateColor(ThemeColor newColor)
        {
            _color = newColor;
            ThemeMeta.ApplyTheme(this);
        }

        public override void ApplyTheme(Theme theme)
        {
            // A missing color gives default, which makes the graphic fully transparent.
            Target.color = theme.Color(_color);
        }
    }

    [RequireComponent(typeof(Graphic))]
    public class ThemedGraphic : ThemedGraphic<Graphic>
    {
    }

    [DisallowMultipleComponent]
    public abstract class ThemedGraphicMulti<T> : ThemedComponent<T> where T : Graphic
    {
        [SerializeField] protected ThemeColor[] _colors;

        public override void ApplyTheme(Theme theme)
        {
            if (_colors == null)
            {
                return;
            }

            // Slots are tried in order and the first one the theme holds sets the color; if none
            // match, the graphic keeps its current color.
            foreach (var color in _colors)
            {
                if (theme.TryColor(color, out var c))
                {
                    Target.color = c;
                    return;
                }
            }
        }
    }

    [RequireComponent(typeof(Graphic))]
    public class ThemedGraphicMulti : ThemedGraphicMulti<Graphic>
    {
    }

    [RequireComponent(typeof(Image))]
    public class ThemedImage : ThemedComponent<Image>
    {
        [SerializeField] protected ThemeSprite _sprite;
        [SerializeField] protected bool _hideIfNull;

        public override void ApplyTheme(Theme theme)
        {
            // A missing sprite assigns null; with _hideIfNull the Image is then disabled, and it
            // is enabled again when a later theme supplies a sprite.
            Target.sprite = theme.Sprite(_sprite);

            if (_hideIfNull)
            {
                Target.enabled = Target.sprite != null;
            }
        }
    }

    public class ThemedOutline : ThemedComponent<Outline>
    {
        [SerializeField] private ThemeColor _color;

        public override void ApplyTheme(Theme theme)
        {
            Target.effectColor = theme.Color(_color);
        }
    }

    [DisallowMultipleComponent]
    public class ThemedSelectable : ThemedComponent<Selectable>
    {
        [Header("Colors")] [SerializeField] private ThemeColor _normal;
        [SerializeField] private ThemeColor _highlight;
        [SerializeField] private ThemeColor _pressed;
        [SerializeField] private ThemeColor _selected;
        [SerializeField] private ThemeColor _disabled;

        public override void ApplyTheme(Theme theme)
        {
            // ColorBlock is a struct, so the copy is edited and then assigned back as a whole for
            // the change to take effect.
            var colors = Target.colors;

            colors.normalColor = theme.Color(_normal);
            colors.highlightedColor = theme.Color(_highlight);
            colors.pressedColor = theme.Color(_pressed);
            colors.selectedColor = theme.Color(_selected);
            colors.disabledColor = theme.Color(_disabled);

            Target.colors = colors;
        }
    }

    [RequireComponent(typeof(Text))]
    public class ThemedText : ThemedGraphic<Text>
    {
        [SerializeField] protected ThemeOldFont _font;

        public override void ApplyTheme(Theme theme)
        {
            base.ApplyTheme(theme);

            // The color comes from the base call; a missing font assigns null.
            Target.font = theme.OldFont(_font);
        }
    }

    public class ThemedTMPText : ThemedGraphic<TMPro.TMP_Text>
    {
        [SerializeField] private ThemeFont _font;

        public override void ApplyTheme(Theme theme)
        {
            base.ApplyTheme(theme);

            var item = theme.Font(_font);
            // Font and material are replaced only when the theme holds the item, unlike
            // ThemedText, which assigns null.
            if (item != null)
            {
                Target.font = item.Font;
                Target.material = item.Material;
            }
        }
    }

    public abstract class ThemedToggleGraphic<T> : ThemedGraphic<T> where T : Graphic
    {
        [SerializeField] private ThemeColor _onColor;

        [Space] [SerializeField] private Toggle _toggle;

        private Color _themedOffColor;
        private Color _themedOnColor;

        /// <summary>
        /// Keeps ApplyTheme from adding another listener each time a theme is applied again.
        /// </summary>
        private bool _listenerAdded;

        protected bool ToggleValue => _toggle != null && _toggle.isOn;

        public override void ApplyTheme(Theme theme)
        {
            // Both colors are cached so later toggle changes can recolor the graphic without a
            // Theme at hand.
            _themedOffColor = theme.Color(_color);
            _themedOnColor = theme.Color(_onColor);

            OnToggle();

            if (_toggle != null && !_listenerAdded)
            {
                _toggle.onValueChanged.AddListener(_ => OnToggle());
                _listenerAdded = true;
            }
        }

        protected virtual void OnToggle()
        {
            // Without a toggle the value counts as off, so the off color is used.
            Target.color = ToggleValue ? _themedOnColor : _themedOffColor;
        }
    }

    [RequireComponent(typeof(Graphic))]
    public class ThemedToggleGraphic : ThemedToggleGraphic<Graphic>
    {
    }
}
