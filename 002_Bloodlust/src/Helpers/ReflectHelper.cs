/*
 * Reads, writes and invokes non-public instance and static members by name through reflection.
 * Instance lookups run on obj.GetType(), so a private member declared only on a base class is not
 * found. A missing member or null object gives default or does nothing instead of throwing.
 */
using System;
using System.Reflection;

namespace Bloodlust.Helpers;

public static class ReflectHelper
{
    const BindingFlags privateInstanceFlags = BindingFlags.Instance | BindingFlags.NonPublic;
    const BindingFlags publicInstanceFlags = BindingFlags.Instance | BindingFlags.Public;
    const BindingFlags privateStaticFlags = BindingFlags.NonPublic | BindingFlags.Static;
    const BindingFlags publicStaticFlags = BindingFlags.Public | BindingFlags.Static;
    public static T GetPrivateField<T>(object obj, string fieldName)
    {
        if (obj == null) return default;

        FieldInfo fieldInfo = obj.GetType().GetField(fieldName, privateInstanceFlags);
        // The cast to T throws if the stored value is of another type, and it throws for a
        // value-type T when the field holds null.
        return fieldInfo != null ? (T)fieldInfo.GetValue(obj) : default;
    }
    public static void SetPrivateField(object obj, string fieldName, object value)
    {
        if (obj == null) return;

        FieldInfo fieldInfo = obj.GetType().GetField(fieldName, privateInstanceFlags);
        fieldInfo?.SetValue(obj, value);
    }
    public static T GetPrivateStaticField<T>(Type type, string fieldName)
    {
        FieldInfo fieldInfo = type.GetField(fieldName, privateStaticFlags);
        return fieldInfo != null ? (T)fieldInfo.GetValue(null) : default;
    }
    public static void SetPrivateStaticField(Type type, string fieldName, object value)
    {
        FieldInfo fieldInfo = type.GetField(fieldName, privateStaticFlags);
        fieldInfo?.SetValue(null, value);
    }
    public static T GetPrivateProperty<T>(object obj, string propertyName)
    {
        if (obj == null) return default;

        PropertyInfo propertyInfo = obj.GetType().GetProperty(propertyName, privateInstanceFlags);
        return propertyInfo != null ? (T)propertyInfo.GetValue(obj) : default;
    }
    public static void SetPrivateProperty(object obj, string propertyName, object value)
    {
        if (obj == null) return;

        // Unlike the getter, this lookup also matches public properties. Read-only properties are
        // skipped without error.
        const BindingFlags AllFlags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
        PropertyInfo propertyInfo = obj.GetType().GetProperty(propertyName, AllFlags);

        if (propertyInfo != null && propertyInfo.CanWrite)
        {
            propertyInfo.SetValue(obj, value);
        }
    }
    public static T InvokePrivateMethod<T>(object obj, string methodName, params object[] parameters)
    {
        if (obj == null) return default;

        // GetMethod by name alone throws AmbiguousMatchException when the type has overloads with
        // that name. The parameters must also match the method's signature, or Invoke throws.
        MethodInfo methodInfo = obj.GetType().GetMethod(methodName, privateInstanceFlags);
        return methodInfo != null ? (T)methodInfo.Invoke(obj, parameters) : default;
    }
    public static void InvokePrivateMethod(object obj, string methodName, params object[] parameters)
    {
        if (obj == null) return;

        MethodInfo methodInfo = obj.GetType().GetMethod(methodName, privateInstanceFlags);
        methodInfo?.Invoke(obj, parameters);
    }
    public static T InvokePrivateStaticMethod<T>(Type type, string methodName, params object[] parameters)
    {
        // Like the instance forms, these search only non-public members, and a null type throws on
        // the lookup.
        MethodInfo methodInfo = type.GetMethod(methodName, privateStaticFlags);
        return methodInfo != null ? (T)methodInfo.Invoke(null, parameters) : default;
    }
    public static void InvokePrivateStaticMethod(Type type, string methodName, params object[] parameters)
    {
        MethodInfo methodInfo = type.GetMethod(methodName, privateStaticFlags);
        methodInfo?.Invoke(null, parameters);
    }
}
