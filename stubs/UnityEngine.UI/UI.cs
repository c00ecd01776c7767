// Stand-in for Unity UI (com.unity.ugui): Graphic, Text, Image and AspectRatioFitter as plain value holders.
// Settings are serialized fields ([field: SerializeField] on properties), so Instantiate copies them as Unity does.
namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        [SerializeField]
        private Material assignedMaterial;

        /// <summary>
        /// The assigned material, or this graphic's default one until one is assigned.
        /// </summary>
        public Material material
        {
            get => assignedMaterial ?? (assignedMaterial = new Material());
            set => assignedMaterial = value;
        }
    }

    public class Text : Graphic
    {
        [field: SerializeField]
        public string text { get; set; } = "";
    }

    public class Image : Graphic
    {
        [field: SerializeField]
        public Sprite sprite { get; set; }
    }

    public class AspectRatioFitter : MonoBehaviour
    {
        public enum AspectMode
        {
            None,
        }
    }
}
