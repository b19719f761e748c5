/*
 * Reflection helpers: one binds an object's non-public instance method to a typed delegate, and
 * another reads a public property by name.
 */
using System;
using System.Reflection;

namespace prirotra.DotNet
{
    public static class ObjectExtensions
    {
        public static T GetDelegate<T>(this object p, string methodName) where T : Delegate
        {
            // Only non-public instance methods are searched, so a public method of that name is
            // not found.
            return (T)p.GetType().GetMethod(methodName, BindingFlags.NonPublic | BindingFlags.Instance)
                .CreateDelegate(typeof(T), p);
        }

        public static object GetPropertyValue(this object p, string propertyName)
        {
            var pi = p.GetType().GetProperty(propertyName);
            // A missing property throws with the runtime type's name and does not return null.
            if (pi == null)
                throw new MissingMemberException(p.GetType().Name, propertyName);
            return pi.GetValue(p);
        }
    }
}
