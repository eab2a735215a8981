// Stand-in for ModestTree (Zenject's utility library): assertions and type and string helpers.
namespace ModestTree
{
    using System;
    using System.Linq;

    public static class Assert
    {
        public static void That(bool condition)
        {
            if (!condition)
            {
                throw new Exception("Assert hit!");
            }
        }

        public static void That(bool condition, string message, params object[] args)
        {
            if (!condition)
            {
                throw new Exception("Assert hit! " + message.Fmt(args));
            }
        }

        public static void IsNotNull(object value, string message)
        {
            if (value == null)
            {
                throw new Exception("Assert hit! " + message);
            }
        }
    }

    public static class TypeExtensions
    {
        public static bool DerivesFrom<T>(this Type type)
        {
            return type.DerivesFrom(typeof(T));
        }

        public static bool DerivesFrom(this Type type, Type baseType)
        {
            return baseType != type && baseType.IsAssignableFrom(type);
        }

        public static bool DerivesFromOrEqual(this Type type, Type baseType)
        {
            return baseType.IsAssignableFrom(type);
        }

        public static string Name(this Type type)
        {
            if (type.IsArray)
            {
                return type.GetElementType().Name() + "[]";
            }
            var tick = type.Name.IndexOf('`');
            if (!type.IsGenericType || tick < 0)
            {
                return type.Name;
            }
            return type.Name.Substring(0, tick) + "<" + string.Join(", ", type.GetGenericArguments().Select(Name)) + ">";
        }
    }

    public static class MiscExtensions
    {
        public static string Fmt(this string format, params object[] args)
        {
            return string.Format(format, args.Select(x => x == null ? "NULL" : x is Type ? ((Type)x).Name() : x).ToArray());
        }
    }
}

namespace ModestTree.Util
{
}
