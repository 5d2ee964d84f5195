// Stand-in for Unity's UI package and canvas parts (not the real engine): Canvas, CanvasGroup, Button and Image keep their state; nothing is drawn.
using UnityEngine.Events;

namespace UnityEngine {
    // Its enabled flag (from Behaviour) is what shows or hides the canvas.
    public sealed class Canvas : Behaviour { }

    public sealed class CanvasGroup : Behaviour {
        public float alpha { get; set; } = 1f;
    }
}

namespace UnityEngine.UI {
    public class Button : MonoBehaviour {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public bool interactable { get; set; } = true;
    }

    public class Image : MonoBehaviour {
        public Sprite sprite { get; set; }

        public float fillAmount { get; set; } = 1f;
    }
}
