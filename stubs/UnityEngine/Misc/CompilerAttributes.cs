// Stand-ins for Unity.IL2CPP.CompilerServices.Il2CppSetOptionAttribute (the file Unity ships for projects to copy),
// AOT.MonoPInvokeCallbackAttribute (marks native callbacks; no effect here) and Boo.Lang.List<T> (the UnityScript runtime's list).
using System;

namespace Unity.IL2CPP.CompilerServices
{
    public enum Option
    {
        NullChecks = 1,
        ArrayBoundsChecks = 2,
        DivideByZeroChecks = 3
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Property, Inherited = false, AllowMultiple = true)]
    public class Il2CppSetOptionAttribute : Attribute
    {
        public Option Option { get; private set; }
        public object Value { get; private set; }

        public Il2CppSetOptionAttribute(Option option, object value)
        {
            Option = option;
            Value = value;
        }
    }
}

namespace AOT
{
    [AttributeUsage(AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type)
        {
        }
    }
}

namespace Boo.Lang
{
    public class List<T> : System.Collections.Generic.List<T>
    {
    }
}
