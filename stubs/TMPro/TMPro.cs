// Stand-in for TextMesh Pro (com.unity.textmeshpro): TMP_Text and TextMeshProUGUI as plain text holders.
// Settings are serialized fields ([field: SerializeField] on properties), so Instantiate copies them as Unity does.
namespace TMPro
{
    public abstract class TMP_Text : UnityEngine.UI.Graphic
    {
        [field: UnityEngine.SerializeField]
        public virtual string text { get; set; } = "";
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
