/*
 * Shows and hides a view by enabling or disabling the Canvas on the same GameObject, leaving the
 * object itself active, and calls onShow or onHide after each change.
 */
using UnityEngine;

namespace Quantum.Core.View
{
    public class CanvasView : BaseView
    {
        protected Canvas canvas;

        protected override void Awake()
        {
            base.Awake();
            this.getCanvas();
        }

        private Canvas getCanvas()
        {
            // The Canvas is looked up lazily, so show or hide still work before Awake; with no
            // Canvas present, these calls throw.
            if(canvas == null)
            {
                canvas = this.GetComponent<Canvas>();
            }
            return canvas;
        }

        public override void show()
        {
            getCanvas().enabled = true;
            onShow();
        }

        protected virtual void onShow()
        {
            // Override function
        }

        public override void hide()
        {
            getCanvas().enabled = false;
            onHide();
        }

        protected virtual void onHide()
        {
            // Override function
        }

        public void toggle()
        {
            // Reads the current enabled state of the Canvas, so toggle always flips whatever state
            // show or hide left behind.
            if (getCanvas().enabled)
            {
                this.hide();
            }
            else
            {
                this.show();
            }
        }

        public bool isShown()
        {
            return getCanvas().enabled;
        }
    }
}
