// Stand-in for the engine's UI (UnityEngine.UI): a label's text and an image's sprite, state only.
using UnityEngine;

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text;
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite;
    }
}
