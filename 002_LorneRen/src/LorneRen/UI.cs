/*
 * Provides two themed UI pieces: an Image toggle that swaps between two sprites as its value
 * changes, and a TextMeshPro text that takes its font, material and two colors from a Theme and
 * shows the on color while its optional toggle is on.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LorneRen
{

public class ThemedToggleImage : ThemedToggleGraphic<Image>
{

    [Space]
    [SerializeField] private Sprite _offSprite = null;
    [SerializeField] private Sprite _onSprite = null;

    protected override void OnToggle()
    {
        base.OnToggle();
        // Runs after the base toggle handling; an unassigned sprite field is assigned as is.
        Target.sprite = ToggleValue ? _onSprite : _offSprite;
    }

}

public class TText : TextMeshProUGUI, IThemed
{
    [SerializeField] private ThemeFont _font = null;
    [SerializeField] private ThemeColor _textColor = null;

    [SerializeField] private Toggle _toggle = null;
    [SerializeField] private ThemeColor _textOnColor = null;

    private Color _themedColor;
    private Color _themedOnColor;
    /// <summary>
    /// Stays false until ApplyTheme runs, so earlier UpdateColor calls keep the serialized color.
    /// </summary>
    private bool _themed;

    private bool _listenerAdded;

    protected override void Awake()
    {
        base.Awake();

        UpdateColor();
    }

    public void ApplyTheme(Theme theme)
    {
        _themedColor = theme.Color(_textColor);
        _themedOnColor = theme.Color(_textOnColor);

        var themeFont = theme.Font(_font);
        if (themeFont != null)
        {
            font = themeFont.Font;
            material = themeFont.Material;
        }

        _themed = true;

        UpdateColor();
    }

    private void UpdateColor()
    {
        if (_themed)
            color = _toggle != null && _toggle.isOn
                  ? _themedOnColor
                  : _themedColor;

        // Unity's Object-to-bool conversion clears the flag when _toggle is unset or destroyed.
        _listenerAdded &= _toggle;
        if(_toggle != null && ! _listenerAdded)
        {
            _toggle.onValueChanged.AddListener((bool _) => UpdateColor());
            _listenerAdded = true;
        }
    }

}

}
