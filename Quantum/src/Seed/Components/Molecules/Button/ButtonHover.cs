/*
 * Forwards pointer enter and exit events on its GameObject to two stored actions. Each setter
 * replaces the previous action instead of adding to it, and an unset action is skipped.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Quantum.Seed.Components.Molecules.Button
{
    public class ButtonHover : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        private Action onHoverEnter;
        private Action onHoverExit;

        public void setOnHoverEnter(Action _onHoverEnter)
        {
            onHoverEnter = _onHoverEnter;
        }

        public void setOnHoverExit(Action _onHoverExit)
        {
            onHoverExit = _onHoverExit;
        }

        public void OnPointerEnter(PointerEventData _eventData)
        {
            onHoverEnter?.Invoke();
        }

        public void OnPointerExit(PointerEventData _eventData)
        {
            onHoverExit?.Invoke();
        }
    }
}
