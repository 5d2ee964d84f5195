/*
 * Single-method contract for objects that inject their own components.
 */
using UnityEngine;

namespace Quantum.Core.Injector {
    public interface IInjectableComponents {
        void injectComponents();
    }
}
