/*
 * Adds click and hover behaviour to UI buttons, with optional sound effects played through the
 * SoundManager under the SFX key.
 */
using Quantum.Core.Common;
using Quantum.Seed.Components.Molecules.Button;
using Quantum.Seed.Modules.Sound;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Quantum.Seed.Extensions
{
    public static class ButtonExtension
    {
        private const string KeySfx = "SFX";
        /// <summary>
        /// Each call adds another listener; a null button is ignored. The click sound plays before
        /// _onClick.
        /// </summary>
        public static void OnClick(this Button _btn, UnityEngine.Events.UnityAction _onClick, bool _withSound = true, string _soundPath = "Sounds/SFX/Click")
        {
            if (_btn == null) return;
            _btn.onClick.AddListener(() =>
            {
                if (_withSound)
                {
                    DDOLSingleton<SoundManager>.getInstance().playOneShot(KeySfx, _soundPath);
                }
                _onClick?.Invoke();
            });

            // Resets the hover handlers to the defaults, hover sound and no actions, so a custom
            // OnHover must be called after OnClick.
            _btn.OnHover();
        }
        public static void OnHover(this Button _btn, Action _onEnter = null, Action _onExit = null, bool _withSound = true)
        {
            Action _onEnterWithSound = () =>
            {
                if (_withSound) DDOLSingleton<SoundManager>.getInstance().play(KeySfx, "Sounds/SFX/Hover");

                _onEnter?.Invoke();
            };

            // Reuses an existing ButtonHover so repeated calls replace its handlers rather than
            // stacking components.
            ButtonHover _buttonHover = _btn.GetComponent<ButtonHover>();
            if (_buttonHover == null) _buttonHover = _btn.gameObject.AddComponent<ButtonHover>();
            _buttonHover.setOnHoverEnter(_onEnterWithSound);
            _buttonHover.setOnHoverExit(_onExit);
        }
    }
}
