// Stand-in for Unity's UnityEngine.EventSystems pointer events (not the real engine): the host moves a pointer onto, off or clicks an object through StandInPointer.
using UnityEngine.UI;

namespace UnityEngine.EventSystems {
    public interface IEventSystemHandler { }

    public interface IPointerEnterHandler : IEventSystemHandler {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler {
        void OnPointerExit(PointerEventData eventData);
    }

    public class PointerEventData { }

    // Host side: what the event system does when the pointer moves over UI. Enter reaches the
    // active, enabled handlers on the target and its parents; a click reaches the nearest Button up the
    // hierarchy and runs its onClick only while it is interactable.
    public static class StandInPointer {
        public static void Enter(GameObject target) {
            var data = new PointerEventData();
            for (Transform t = target.transform; t != null; t = t.parent)
                foreach (var handler in t.GetComponents<IPointerEnterHandler>())
                    if (Live(handler)) handler.OnPointerEnter(data);
        }

        // Returns whether a button took the click.
        public static bool Click(GameObject target) {
            Button button = target.GetComponentInParent<Button>();
            if (button == null || !button.isActiveAndEnabled || !button.interactable) return false;
            button.onClick.Invoke();
            return true;
        }

        static bool Live(object handler) { return !(handler is Behaviour b) || b.isActiveAndEnabled; }
    }
}
