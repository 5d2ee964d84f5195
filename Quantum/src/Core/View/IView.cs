/*
 * Exposes a view's Transform and GameObject without binding callers to a concrete component.
 */
using UnityEngine;

namespace Quantum.Core.View {
    public interface IView {
        Transform getTransform();
        GameObject getGameObject();
    }
}
