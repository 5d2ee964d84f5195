// Stand-in for Mirror's SyncList<T> (not the real library): an in-process list whose change actions run as soon as it changes.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Mirror {
    public class SyncList<T> : IEnumerable<T> {
        readonly List<T> objects = new List<T>();
        readonly IEqualityComparer<T> comparer = EqualityComparer<T>.Default;

        public Action<int> OnAdd;
        public Action<int> OnInsert;
        public Action<int, T> OnSet;      // index, old item
        public Action<int, T> OnRemove;   // index, removed item

        public int Count => objects.Count;

        public void Add(T item) { objects.Add(item); OnAdd?.Invoke(objects.Count - 1); }

        public void RemoveAt(int index) {
            T old = objects[index];
            objects.RemoveAt(index);
            OnRemove?.Invoke(index, old);
        }

        // Setting an equal item is no change.
        public T this[int index] {
            get => objects[index];
            set {
                T old = objects[index];
                if (comparer.Equals(old, value)) return;
                objects[index] = value;
                OnSet?.Invoke(index, old);
            }
        }

        public IEnumerator<T> GetEnumerator() { return objects.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
