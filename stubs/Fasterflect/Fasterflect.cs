// Stand-in for the Fasterflect library (not served here): the members that src/ calls, doing the work with
// System.Reflection. Fields and methods are looked up by name on the type and its base types, any visibility.
using System;
using System.Reflection;

namespace Fasterflect
{
    public delegate object MemberGetter(object obj);
    public delegate void MemberSetter(object obj, object value);
    public delegate object MethodInvoker(object obj, params object[] parameters);

    public static class FieldExtensions
    {
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        static FieldInfo Field(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(name, Any | BindingFlags.DeclaredOnly);
                if (field != null)
                    return field;
            }
            throw new MissingFieldException(type.FullName, name);
        }

        public static MemberGetter DelegateForGetFieldValue(this Type type, string name)
        {
            FieldInfo field = Field(type, name);
            return obj => field.GetValue(field.IsStatic ? null : obj);
        }

        public static MemberSetter DelegateForSetFieldValue(this Type type, string name)
        {
            FieldInfo field = Field(type, name);
            // Like the library's emitted setter, an enum value of another enum type is stored by its number.
            return (obj, value) => field.SetValue(field.IsStatic ? null : obj, field.FieldType.IsEnum && value != null ? Enum.ToObject(field.FieldType, value) : value);
        }
    }

    public static class MethodExtensions
    {
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        public static MethodInvoker DelegateForCallMethod(this Type type, string name, Type[] parameterTypes)
        {
            MethodInfo method = null;
            for (Type t = type; t != null && method == null; t = t.BaseType)
                method = t.GetMethod(name, Any | BindingFlags.DeclaredOnly, null, parameterTypes, null);
            if (method == null)
                throw new MissingMethodException(type.FullName, name);
            return (obj, parameters) =>
            {
                try
                {
                    return method.Invoke(method.IsStatic ? null : obj, parameters);
                }
                catch (TargetInvocationException e) when (e.InnerException != null)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    throw;
                }
            };
        }
    }
}
