// Stand-in for UnityEngine.Assertions, UnityEngine.Scripting and UnityEngine.Profiling (engine): src only imports
// these namespaces, so each holds one plain real type of its Unity namespace.
using System;

namespace UnityEngine.Assertions
{
    public class AssertionException : Exception
    {
        public AssertionException(string message, string userMessage) : base(message + (userMessage != null ? "\n" + userMessage : ""))
        {
        }
    }
}

namespace UnityEngine.Scripting
{
    [AttributeUsage(AttributeTargets.All, Inherited = false)]
    public class PreserveAttribute : Attribute
    {
    }
}

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static bool enabled { get; set; }
    }
}
