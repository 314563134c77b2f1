using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace ELBELIA
{
    /// <summary>
    /// Text drawn with a bitmap font: charsContainer gets one child Image per character, centred,
    /// charWidth apart. A character with no glyph (a space) keeps its place but draws nothing.
    /// Show and hide tweens carry charsContainer's object as their id, so DOTween.Kill on it stops them.
    /// </summary>
    public class TextField : MonoBehaviour
    {
        public RectTransform charsContainer;
        // The characters that have a glyph, in the order of glyphs.
        public string glyphChars = "0123456789*#";
        public Sprite[] glyphs = new Sprite[0];
        public float charWidth = 40f;

        private string _text = string.Empty;
        private readonly List<Image> _chars = new List<Image>();

        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                Rebuild();
            }
        }

        /// <summary>
        /// World position of character index; it is valid as soon as Text is set, even while the
        /// object is inactive.
        /// </summary>
        public Vector3 GetCharPosition(int index)
        {
            return _chars[index].transform.position;
        }

        /// <summary>
        /// Fades the characters in from nothing over time.
        /// </summary>
        public void ShowWithTime(float time)
        {
            foreach (Image c in _chars)
            {
                Color color = c.color;
                color.a = 0f;
                c.color = color;
                c.DOFade(1f, time).SetId(charsContainer.gameObject);
            }
        }

        /// <summary>
        /// After time seconds, turns objectToDisable off (the text itself, for the score).
        /// </summary>
        public void HideWithTime(float time, GameObject objectToDisable)
        {
            DOVirtual.DelayedCall(time, () => objectToDisable.SetActive(false)).SetId(charsContainer.gameObject);
        }

        private void Rebuild()
        {
            foreach (Image c in _chars)
            {
                Destroy(c.gameObject);
            }
            _chars.Clear();

            for (int i = 0; i < _text.Length; i++)
            {
                GameObject charObj = new GameObject(_text[i].ToString());
                charObj.transform.SetParent(charsContainer, false);
                charObj.transform.localPosition = new Vector3((i - (_text.Length - 1) / 2f) * charWidth, 0f, 0f);

                Image image = charObj.AddComponent<Image>();
                int glyph = glyphChars.IndexOf(_text[i]);
                if (glyph >= 0 && glyph < glyphs.Length)
                {
                    image.sprite = glyphs[glyph];
                }
                image.enabled = image.sprite != null;
                _chars.Add(image);
            }
        }
    }
}
