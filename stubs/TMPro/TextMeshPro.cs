// Stand-in for TextMesh Pro (TMPro; the real package is not on this machine): text components that keep their text
// and colour (a UI Graphic, as in the real package); nothing is rendered.
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : MaskableGraphic
    {
        public string text { get; set; }
    }

    /// <summary>Text in the world (on a tile, a label).</summary>
    public class TextMeshPro : TMP_Text
    {
    }

    /// <summary>Text on a UI canvas.</summary>
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
