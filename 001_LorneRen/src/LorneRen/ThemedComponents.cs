using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LorneRen {
    public abstract class ThemedComponent<T> : Themed where T : Component {
    }

    [DisallowMultipleComponent]
    public abstract class ThemedGraphic<T> : ThemedComponent<T> where T : Graphic {
        [SerializeField] protected ThemeColor _color;
    }

    [DisallowMultipleComponent]
    public abstract class ThemedGraphicMulti<T> : ThemedComponent<T> where T : Graphic {
        [SerializeField] protected ThemeColor[] _colors;
    }

    [RequireComponent(typeof(Image))]
    public class ThemedImage : ThemedComponent<Image> {
        [SerializeField] protected ThemeSprite _sprite;
        [SerializeField] protected bool _hideIfNull;
    }

    public class ThemedOutline : ThemedComponent<Outline> {
    }

    [DisallowMultipleComponent]
    public class ThemedSelectable : ThemedComponent<Selectable> {
    }

    [RequireComponent(typeof(Text))]
    public class ThemedText : ThemedGraphic<Text> {
        [SerializeField] protected ThemeOldFont _font;
    }

    public class ThemedTMPText : ThemedGraphic<TMP_Text> {
    }

    public abstract class ThemedToggleGraphic<T> : ThemedGraphic<T> where T : Graphic {
    }

    public class ThemedToggleImage : ThemedToggleGraphic<Image> {
    }

    public class TText : TextMeshProUGUI, IThemed {
    }
}
