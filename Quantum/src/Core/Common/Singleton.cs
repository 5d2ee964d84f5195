/*
 * Keeps one lazily constructed instance per type T. getInstance creates it on the first call.
 * destroy runs its onDestroy hook, logs any exception the hook throws, then clears the field so
 * the next getInstance builds a fresh instance.
 */
using System;
using UnityEngine;

namespace Quantum.Core.Common
{
    public abstract class Singleton<T> where T : Singleton<T>, new()
    {
        private static T instance;

        protected Singleton()
        {
        }

        public static T getInstance()
        {
            return instance ??= new T();
        }

        protected virtual void onDestroy()
        {
        }

        /// <summary>
        /// Try to call instance onDestroy before destroy.
        /// </summary>
        public static void destroy()
        {
            try
            {
                instance.onDestroy();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }

            instance = null;
        }
    }
}
