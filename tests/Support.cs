using System.Reflection;
using Stardrive_RalreVex.Mods;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Stardrive_RalreVex.Tests
{
    /// <summary>
    /// A random source that always rolls the same value, for the host's RandomMath.
    /// </summary>
    internal sealed class FixedRandom : System.Random
    {
        private readonly double value;

        public FixedRandom(double value)
        {
            this.value = value;
        }

        protected override double Sample() => value;
    }

    /// <summary>
    /// The redirect registry, applied once as the program's start applies it, and reflection on
    /// the host's private members, as a test reaches them.
    /// </summary>
    internal static class Host
    {
        private const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        public static void Start()
        {
            GremlinRedirects.Apply();
        }

        public static object Call(object target, string name, params object[] args)
        {
            for (var type = target.GetType(); ; type = type.BaseType)
            {
                MethodInfo method = type.GetMethod(name, Any | BindingFlags.DeclaredOnly);
                if (method != null)
                    return method.Invoke(target, args);
            }
        }

        public static T Get<T>(object target, string name)
        {
            for (var type = target.GetType(); ; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, Any | BindingFlags.DeclaredOnly);
                if (field != null)
                    return (T)field.GetValue(target);
            }
        }

        public static void Set(object target, string name, object value)
        {
            for (var type = target.GetType(); ; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, Any | BindingFlags.DeclaredOnly);
                if (field != null)
                {
                    field.SetValue(target, value);
                    return;
                }
            }
        }
    }
}
