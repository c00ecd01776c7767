// Stand-in for Unity UI (com.unity.ugui): Graphic, Text, Image and AspectRatioFitter as plain value holders.
// Settings are serialized fields ([field: SerializeField] on properties), so Instantiate copies them as Unity does.
namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        [SerializeField]
        private Material assignedMaterial;

        [field: SerializeField]
        public Color color { get; set; } = new Color(1, 1, 1, 1);

        /// <summary>
        /// The assigned material, or this graphic's default one until one is assigned.
        /// </summary>
        public virtual Material material
        {
            get => assignedMaterial ?? (assignedMaterial = new Material());
            set => assignedMaterial = value;
        }
    }

    public class Text : Graphic
    {
        [field: SerializeField]
        public virtual string text { get; set; } = "";

        [field: SerializeField]
        public Font font { get; set; }

        [field: SerializeField]
        public int fontSize { get; set; } = 14;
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
            WidthControlsHeight,
            HeightControlsWidth,
            FitInParent,
            EnvelopeParent,
        }
    }
}
