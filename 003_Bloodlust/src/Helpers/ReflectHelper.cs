using System;
using System.Reflection;

namespace Bloodlust.Helpers
{
    /// <summary>
    /// Null-tolerant reflection helpers: a null object or missing member yields default or does
    /// nothing instead of throwing. Lookups use only the runtime type, so private members declared
    /// in base types are not found.
    /// </summary>
    public static class ReflectHelper
    {
        private const BindingFlags privateInstanceFlags = BindingFlags.Instance | BindingFlags.NonPublic;
        private const BindingFlags publicInstanceFlags = BindingFlags.Instance | BindingFlags.Public;
        private const BindingFlags privateStaticFlags = BindingFlags.Static | BindingFlags.NonPublic;
        private const BindingFlags publicStaticFlags = BindingFlags.Static | BindingFlags.Public;

        /// <summary>
        /// Gets the value of an instance field.
        /// </summary>
        public static T GetPrivateField<T>(object obj, string fieldName)
        {
            if (obj == null) return default;
            var field = obj.GetType().GetField(fieldName, privateInstanceFlags);
            // The cast throws when the stored value is not a T.
            return field != null ? (T)field.GetValue(obj) : default;
        }

        /// <summary>
        /// Sets the value of an instance field.
        /// </summary>
        public static void SetPrivateField(object obj, string fieldName, object value)
        {
            if (obj == null) return;
            var field = obj.GetType().GetField(fieldName, privateInstanceFlags);
            // A missing field is ignored and nothing is set.
            field?.SetValue(obj, value);
        }


        /// <summary>
        /// Gets a static field value.
        /// </summary>
        public static T GetPrivateStaticField<T>(Type type, string fieldName)
        {
            var field = type.GetField(fieldName, privateStaticFlags);
            return field != null ? (T)field.GetValue(null) : default;
        }

        /// <summary>
        /// Sets a static field value.
        /// </summary>
        public static void SetPrivateStaticField(Type type, string fieldName, object value)
        {
            var field = type.GetField(fieldName, privateStaticFlags);
            field?.SetValue(null, value);
        }


        /// <summary>
        /// Gets the value of an instance property.
        /// </summary>
        public static T GetPrivateProperty<T>(object obj, string propertyName)
        {
            if (obj == null) return default;
            // Only non-public properties are matched here, unlike the setter below.
            var prop = obj.GetType().GetProperty(propertyName, privateInstanceFlags);
            return prop != null ? (T)prop.GetValue(obj) : default;
        }

        /// <summary>
        /// Sets the value of an instance property.
        /// </summary>
        public static void SetPrivateProperty(object obj, string propertyName, object value)
        {
            if (obj == null) return;
            // Public properties match as well; a property without a setter is skipped without
            // error.
            var prop = obj.GetType().GetProperty(propertyName, privateInstanceFlags | publicInstanceFlags);
            if (prop != null && prop.CanWrite)
            {
                prop.SetValue(obj, value, null);
            }
        }


        /// <summary>
        /// Invokes a private instance method with return value.
        /// </summary>
        public static T InvokePrivateMethod<T>(object obj, string methodName, params object[] parameters)
        {
            if (obj == null) return default;
            // If several overloads share this name, GetMethod throws AmbiguousMatchException
            // instead of choosing one.
            var method = obj.GetType().GetMethod(methodName, privateInstanceFlags);
            // Exceptions thrown by the target arrive wrapped in TargetInvocationException.
            return method != null ? (T)method.Invoke(obj, parameters) : default;
        }

        /// <summary>
        /// Invokes a private instance method without return value.
        /// </summary>
        public static void InvokePrivateMethod(object obj, string methodName, params object[] parameters)
        {
            if (obj == null) return;
            var method = obj.GetType().GetMethod(methodName, privateInstanceFlags);
            method?.Invoke(obj, parameters);
        }


        /// <summary>
        /// Invokes a private static method with return value.
        /// </summary>
        public static T InvokePrivateStaticMethod<T>(Type type, string methodName, params object[] parameters)
        {
            // Same overload rule as the instance version; the target must be static and
            // non-public.
            var method = type.GetMethod(methodName, privateStaticFlags);
            return method != null ? (T)method.Invoke(null, parameters) : default;
        }

        /// <summary>
        /// Invokes a private static method without return value.
        /// </summary>
        public static void InvokePrivateStaticMethod(Type type, string methodName, params object[] parameters)
        {
            var method = type.GetMethod(methodName, privateStaticFlags);
            method?.Invoke(null, parameters);
        }
    }
}
