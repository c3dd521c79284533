// Stand-in for Unity's UI module (UnityEngine.UI): the state of the widgets that the game's scripts
// read and set; the host shows them and turns taps into calls.
namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = "";
    }

    public class InputField : MonoBehaviour
    {
        public string text = "";
    }

    public class Button : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    /// <summary>The value stays within 0 and maxValue.</summary>
    public class Slider : MonoBehaviour
    {
        float max = 1, current;

        public float maxValue
        {
            get { return max; }
            set { max = value; current = System.Math.Min(current, max); }
        }

        public float value
        {
            get { return current; }
            set { current = System.Math.Max(0, System.Math.Min(value, max)); }
        }
    }
}
