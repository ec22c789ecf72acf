/*
 * Reads, writes and invokes non-public members by name through reflection. Each instance helper
 * looks up the member on the object's runtime type and then on its immediate base type only. When
 * neither level declares the member, the call fails with a NullReferenceException. The static
 * field helpers instead do nothing or return null when the field is missing.
 */
using System;
using System.Reflection;
using TaleWorlds.Library;

namespace Bloodlust.Utils
{
    public static class ReflectUtil
    {
        public static void InvokeNonPublicMethod(object instance, string methodName, object[] param)
        {
            var type = instance.GetType();
            // GetMethod on a derived type does not return private methods declared in a base type,
            // which is why the base type is searched next. A name with several overloads throws
            // AmbiguousMatchException.
            var method = type.GetMethod(methodName, BindingFlags.NonPublic | BindingFlags.Instance);

            if (method == null)
            {
                method = type.BaseType.GetMethod(methodName, BindingFlags.NonPublic | BindingFlags.Instance);
            }

            // Any exception thrown by the target method reaches the caller wrapped in
            // TargetInvocationException. The variant below unwraps it instead.
            method.Invoke(instance, param);
        }

        public static object InvokeNonPublicMethodWithReturn(object instance, string methodName, object[] param)
        {
            var type = instance.GetType();
            var method = type.GetMethod(methodName, BindingFlags.NonPublic | BindingFlags.Instance);

            if (method == null)
            {
                method = type.BaseType.GetMethod(methodName, BindingFlags.NonPublic | BindingFlags.Instance);
            }
            try
            {
                return method.Invoke(instance, param);
            }
            catch (TargetInvocationException e)
            {
                // Rethrowing the inner exception lets callers catch the target's own exception
                // type. The stack trace restarts at this rethrow.
                throw e.InnerException;
            }
        }

        public static object SetNotPublicPro(object instance, string varName, object newVar)
        {
            var type = instance.GetType();
            // Public is included, so public properties are found as well as non-public ones.
            var prop = type.GetProperty(varName, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);


            // The lookup also falls back when the property found has no setter, using the base
            // type's declaration instead.
            if (prop == null || prop.SetMethod == null)
            {
                prop = type.BaseType.GetProperty(varName, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            }

            prop.SetValue(instance, newVar);

            // The value is read back through the getter, which fails for a property that has no
            // getter.
            return prop.GetValue(instance);
        }

        public static object GetNotPublicPro(object instance, string varName)
        {
            var type = instance.GetType();
            var prop = type.GetProperty(varName, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            if (prop == null)
            {
                prop = type.BaseType.GetProperty(varName, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            }

            return prop.GetValue(instance);
        }

        public static object GetNotPublicVar(object instance, string varName)
        {
            var type = instance.GetType();
            // Static is included here, so static fields are found too; GetValue ignores the
            // instance for those.
            var value = type.GetField(varName, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);

            if (value == null)
            {
                value = type.BaseType.GetField(varName, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
            }

            return value.GetValue(instance);
        }

        public static object SetNotPublicVar(object instance, string varName, object newVar)
        {
            var type = instance.GetType();
            // Unlike the getter above, this lookup includes public fields but not static ones.
            var value = type.GetField(varName, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);

            if (value == null)
            {
                value = type.BaseType.GetField(varName, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            }

            value.SetValue(instance, newVar);

            return value.GetValue(instance);
        }

        public static object GetPrivateStaticField(Type type, string fieldName)
        {
            FieldInfo fieldInfo = type.GetField(fieldName, BindingFlags.NonPublic | BindingFlags.Static);
            // A missing field and a field holding null both return null, so callers cannot tell
            // them apart.
            return fieldInfo?.GetValue(null);
        }

        public static void SetPrivateStaticField(Type type, string fieldName, object newValue)
        {
            FieldInfo fieldInfo = type.GetField(fieldName, BindingFlags.NonPublic | BindingFlags.Static);
            // A missing field is silently ignored, and no value is written.
            fieldInfo?.SetValue(null, newValue);
        }

    }
}
