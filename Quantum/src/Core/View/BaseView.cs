/*
 * Abstract base for views: subclasses decide how show and hide work, and the transform and
 * GameObject are exposed for IView.
 */
using Quantum.Core.Objects;
using UnityEngine;

namespace Quantum.Core.View
{
    public abstract class BaseView : MonoObject, IView
    {
        public abstract void show();

        public abstract void hide();

        public Transform getTransform()
        {
            return this.transform;
        }

        public GameObject getGameObject()
        {
            return this.gameObject;
        }
    }
}
