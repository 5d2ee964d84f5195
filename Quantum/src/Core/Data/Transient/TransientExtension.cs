/*
 * Copies each instance field value from one transient to another by reflection. It walks the
 * source's runtime type and then each base type, so private fields of parent classes are included.
 */
using System;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Quantum.Core.Data.Transient
{
    public static class TransientExtension
    {
        public static void copyNonStaticNonConstFields(this ITransient _source, ITransient _destination)
        {
            if (_source == null || _destination == null)
            {
                // The exception names whichever argument is null, checking _source first.
                throw new ArgumentNullException(_source == null ? "_source" : "_destination");
            }

            for (Type type = _source.GetType(); type != null; type = type.BaseType)
            {
                foreach (FieldInfo fieldInfo in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (fieldInfo.IsStatic || fieldInfo.IsLiteral)
                    {
                        continue;
                    }

                    // Field metadata comes from the source's type, so SetValue fails when the
                    // destination lacks that field; the failure is logged as a warning and copying
                    // moves on. Values are assigned as they are, so reference-type fields end up
                    // shared by both objects.
                    try
                    {
                        object value = fieldInfo.GetValue(_source);
                        fieldInfo.SetValue(_destination, value);
                    }
                    catch (Exception)
                    {
                        Debug.LogWarning("Cannot copy " + fieldInfo.Name + " from _source to _destination");
                    }
                }
            }
        }
    }
}
