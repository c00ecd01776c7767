// Stand-in for TextMesh Pro (com.unity.textmeshpro): TextMeshProUGUI as a plain text holder.
// Settings are serialized fields ([field: SerializeField] on properties), so Instantiate copies them as Unity does.
namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        [field: UnityEngine.SerializeField]
        public string text { get; set; } = "";
    }
}
