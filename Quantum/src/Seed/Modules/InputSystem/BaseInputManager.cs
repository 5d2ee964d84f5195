/*
 * Empty abstract base that gives every input manager a shared MonoObject type.
 */
using Quantum.Core.Objects;
using UnityEngine;

namespace Quantum.Seed.Modules.InputSystem
{
    public abstract class BaseInputManager : MonoObject
    {
    }
}
