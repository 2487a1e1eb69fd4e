/*
 * Reaches types and members of a referenced assembly by name through reflection. The constructor
 * picks the first assembly referenced by the executing assembly whose full name starts with the
 * given prefix, and keeps a namespace to prefix type names with. GetType resolves dotted names as
 * a top-level type followed by nested types. New, Call and Get build on that to construct objects
 * and to invoke instance methods or read properties, including non-public ones.
 */
using System;
using System.Reflection;

namespace Meltavex.PACS.Common
{
    public class Reflector
    {
        string m_ns;
        Assembly m_asmb;

        public Reflector(string ns) : this(ns, ns) { }
        public Reflector(string an, string ns)
        {
            m_ns = ns;
            // Stays null when no referenced assembly name starts with the prefix; GetType then
            // cannot resolve anything.
            m_asmb = null;
            foreach (AssemblyName asmbName in Assembly.GetExecutingAssembly().GetReferencedAssemblies())
                if (asmbName.FullName.StartsWith(an))
                {
                    m_asmb = Assembly.Load(asmbName);
                    break;
                }
        }

        public Type GetType(string typeName)
        {
            Type type = null;
            // For "Outer.Inner", Outer is looked up as ns + ".Outer", and Inner is then found
            // among Outer's nested types; the NonPublic flag alone means a public nested type is
            // not matched.
            string[] names = typeName.Split('.');
            if (0 < names.Length)
                type = m_asmb.GetType(m_ns + "." + names[0]);
            for (int i = 1; i < names.Length; ++i)
                type = type.GetNestedType(names[i], BindingFlags.NonPublic);
            return type;
        }

        public object New(string name, params object[] parameters)
        {
            // Public constructors are tried one by one with the same arguments; any exception,
            // whether a mismatch or an error thrown inside the constructor, moves on to the next
            // one, and null is returned if none succeeds.
            foreach (ConstructorInfo ctor in GetType(name).GetConstructors())
                try
                {
                    return ctor.Invoke(parameters);
                }
                catch { continue; }

            return null;
        }

        public object Call(object obj, string func, params object[] parameters)
        {
            return Call2(obj, func, parameters);
        }

        public object Call2(object obj, string func, object[] parameters)
        {
            return CallAs2(obj.GetType(), obj, func, parameters);
        }

        public object CallAs(Type type, object obj, string func, params object[] parameters)
        {
            return CallAs2(type, obj, func, parameters);
        }

        public object CallAs2(Type type, object obj, string func, object[] parameters)
        {
            // The name must identify a single instance method, public or not, declared on or
            // inherited by the given type; overloaded names make the lookup ambiguous.
            return type.GetMethod(func, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Invoke(obj, parameters);
        }

        public object Get(object obj, string prop)
        {
            return GetAs(obj.GetType(), obj, prop);
        }

        public object GetAs(Type type, object obj, string prop)
        {
            return type.GetProperty(prop, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).GetValue(obj, null);
        }

        public object GetEnum(string typeName, string name)
        {
            // Enum members are public static fields, so reading the named field with a null target
            // returns the boxed enum value.
            return GetType(typeName).GetField(name).GetValue(null);
        }
    }
}
