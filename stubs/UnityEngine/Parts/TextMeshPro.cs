// Stand-in for the TextMeshPro package (not the real engine): text components keep their text; nothing is drawn.
using UnityEngine;

namespace TMPro {
    public abstract class TMP_Text : MonoBehaviour {
        public virtual string text { get; set; }

        public void SetText(string sourceText) { text = sourceText; }
    }

    // The UI text component a canvas holds.
    public class TextMeshProUGUI : TMP_Text { }
}
