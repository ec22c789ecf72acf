using System;
using System.Reflection;

namespace Bloodlust.Utils
{
    /// <summary>
    /// This class is for Reflect Handling
    /// </summary>
    public static class ReflectUtil
    {
        //Method => invoke private method
        public static void InvokeNonPublicMethod(object instance, string methodName, object[] param)
        {
            //Get Type of the instance
            var type = instance.GetType();
            // if instance has private method
            var method = type.GetMethod(methodName, BindingFlags.NonPublic | BindingFlags.Instance);
            // if instance do not have private method or function
            // then find the private method in base class
            if (method == null)
            {
                // Only the direct base type is searched, one level up, so a private method
                // declared further up the hierarchy is not found.
                method = type.BaseType.GetMethod(methodName, BindingFlags.NonPublic | BindingFlags.Instance);
            }

            //invoke on the instance
            method.Invoke(instance, param);
        }

        //Method => invoke private method with return
        public static object InvokeNonPublicMethodWithReturn(object instance, string methodName, object[] param)
        {
            //Get Type of the instance
            var type = instance.GetType();
            // if instance has private method
            var method = type.GetMethod(methodName, BindingFlags.NonPublic | BindingFlags.Instance);
            // if instance do not have private method or function
            // then find the private method in base class
            if (method == null)
            {
                method = type.BaseType.GetMethod(methodName, BindingFlags.NonPublic | BindingFlags.Instance);
            }

            //invoke on the instance
            try
            {
                // Exceptions thrown by the target method arrive wrapped in
                // TargetInvocationException, which is unwrapped below.
                return method.Invoke(instance, param);
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException; //re-throw the inner exception which is the real problem, not the invoke error
            }
        }

        //Property => invoke private property and set new value
        public static object SetNotPublicPro(object instance, string varName, object newVar)
        {
            //Get Type of the instance
            var type = instance.GetType();
            // if instance has the property
            var property = type.GetProperty(varName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            // if instance does not have the property or it has no setter
            // then find the property in base class
            if (property == null || property.SetMethod == null)
            {
                // Also reached when the property exists but has no setter, so a writable
                // declaration in the direct base type is used instead.
                property = type.BaseType.GetProperty(varName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            }

            //set new Value
            property.SetValue(instance, newVar);

            // Returns the value read back through the getter after setting, which can differ from
            // newVar.
            return property.GetValue(instance);
        }

        //property => reflect private property
        public static object GetNotPublicPro(object instance, string varName)
        {
            var type = instance.GetType();
            var property = type.GetProperty(varName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            if (property == null)
            {
                property = type.BaseType.GetProperty(varName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            }
            return property.GetValue(instance);
        }

        //variable => reflect private instance or static variable
        public static object GetNotPublicVar(object instance, string varName)
        {
            var type = instance.GetType();
            // Static is included, so a private static field is found too, and GetValue ignores the
            // instance for it.
            var field = type.GetField(varName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Static);
            if (field == null)
            {
                field = type.BaseType.GetField(varName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Static);
            }

            return field.GetValue(instance);
        }

        //variable => reflect and set private public variable
        public static object SetNotPublicVar(object instance, string varName, object newVar)
        {
            var type = instance.GetType();
            // Unlike the getter above, public fields are matched here and static ones are not.
            var field = type.GetField(varName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            if (field == null)
            {
                field = type.BaseType.GetField(varName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            }

            field.SetValue(instance, newVar);
            return field.GetValue(instance);
        }
        
        // static field getter
        public static object GetPrivateStaticField(Type type, string fieldName)
        {
            var field = type.GetField(fieldName, BindingFlags.NonPublic | BindingFlags.Static);
            // Returns null when no such field exists, instead of throwing.
            return field?.GetValue(null);
        }

        // static field setter
        public static void SetPrivateStaticField(Type type, string fieldName, object newValue)
        {
            var field = type.GetField(fieldName, BindingFlags.NonPublic | BindingFlags.Static);
            // A missing field is ignored and nothing is set.
            field?.SetValue(null, newValue);
        }
    }
}
