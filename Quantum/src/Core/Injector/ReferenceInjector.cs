/*
 * Fills variables with components looked up under a transform: on the transform itself, on a child
 * found by name or path with Transform.Find, or on each child of such a child into an array. A
 * failed lookup is logged as an error rather than thrown.
 */
using UnityEngine;

namespace Quantum.Core.Injector
{
    public static class ReferenceInjector
    {
        public static void inject<T>(ref T _var, Transform _parent)
        {
            _var = _parent.GetComponent<T>();
            if (_var == null)
            {
                Debug.LogError(typeof(T) + " not found");
            }
        }

        public static void inject<T>(ref T _var, string _identifier, Transform _parent)
        {
            var _target = _parent.Find(_identifier);
            // A missing child leaves the variable at its default instead of throwing.
            _var = _target == null ? default : _target.GetComponent<T>();
            if (_var == null)
            {
                Debug.LogError(_identifier + " identifier not found");
            }
        }

        public static void inject<T>(T[] _var, string _identifier, Transform _parent)
        {
            var _target = _parent.Find(_identifier);
            if (_target == null)
            {
                Debug.LogError(_identifier + " identifier not found");
                return;
            }
            var _childCount = _target.childCount;
            // The array needs at least childCount slots, or the indexing throws; slots past
            // childCount keep their old contents.
            for (var i = 0; i < _childCount; i++)
            {
                _var[i] = _target.GetChild(i).GetComponent<T>();
            }
        }
    }
}
