/*
 * A UI RawImage that fetches its texture by URL through RemTexture. An optional loading indicator
 * shows while a request runs, and an optional error indicator shows if the request yields no
 * texture. On Awake it starts loading a placeholder image from streaming assets. When it takes a
 * new texture, it removes any AspectRatioFitter and sizes its rect to the texture.
 */
#pragma warning disable 0162
using VelveRia;
using VelveRia.RequestLib;
using UnityEngine;
using UnityEngine.UI;

namespace TVRemConLib
{
    public class RawImageRem : RawImage
    {
        enum Status
        {
            Load,
            Ready,
            Error,
        }

        [SerializeField] private GameObject _loadIndicator;
        [SerializeField] private GameObject _errorIndicator;
        [SerializeField] private string _lastUrl;

        public new Texture texture
        {
            get { return base.texture; }
            // The setter acts only on a real change. Destroying the AspectRatioFitter leaves the
            // rect's size to this component's own sizing code.
            set
            {
                if (base.texture != value)
                {
                    AspectRatioFitter aspectRatioFitter = GetComponent<AspectRatioFitter>();
                    if (aspectRatioFitter)
                        Destroy(aspectRatioFitter);

                    base.texture = value;
                }
            }
        }

        protected override void Awake()
        {
            base.Awake();

            GetTexture("file://" + Application.streamingAssetsPath + "/load.png");
        }

        protected override void OnRectTransformDimensionsChange()
        {
            if (texture)
            {
                // Width follows height at the texture's aspect ratio: a 200x100 texture in a rect
                // 50 high gives a size of 100x50.
                float parentHeight = rectTransform.rect.height;
                rectTransform.sizeDelta = new Vector2(texture.width * (parentHeight / texture.height), parentHeight);
            }
            else
                base.OnRectTransformDimensionsChange();
        }

        public void GetTexture(string url)
        {
            GetTexture(url, 0);
        }

        public void GetTexture(string url, long version)
        {
            _lastUrl = url;
            Show(Status.Load);
            // This component is passed as the owner of the request. The callback tests data with
            // Unity's bool conversion, which is false for both null and destroyed textures.
            RemTexture.Get(this, url, version, (data) =>
            {
                Show(data ? Status.Ready : Status.Error);
                if (!data)
                    return;
                texture = data;

                // The rect starts at the texture's pixel size; later dimension changes rescale it
                // through OnRectTransformDimensionsChange.
                rectTransform.sizeDelta = new Vector2(data.width
                    , data.height);
            });
        }

        void Show(Status status)
        {
            // Each indicator is active only for its own status, so Ready hides both; either
            // indicator may be left unassigned.
            if (_loadIndicator)
                _loadIndicator.SetActive(status == Status.Load);
            if (_errorIndicator)
                _errorIndicator.SetActive(status == Status.Error);
        }
    }
}
#pragma warning restore 0162
