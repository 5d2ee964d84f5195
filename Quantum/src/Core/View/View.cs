/*
 * Shows and hides a view by activating or deactivating its whole GameObject, including its
 * children.
 */
using Quantum.Core.Objects;
using UnityEngine;
using UnityEngine.Video;

namespace Quantum.Core.View
{
    public abstract class View : BaseView
    {
        public override void show()
        {
            this.gameObject.SetActive(true);
        }

        public override void hide()
        {
            this.gameObject.SetActive(false);
        }
    }
}
