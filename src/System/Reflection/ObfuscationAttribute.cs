/*
 * Declares a local attribute whose only member is an Exclude flag. It can be placed several times
 * on assemblies, types, members, parameters and delegates, and derived classes do not inherit it.
 */
using System;

namespace System.Reflection
{
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum
        | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event
        | AttributeTargets.Interface | AttributeTargets.Parameter | AttributeTargets.Delegate,
        AllowMultiple = true, Inherited = false)]
    internal class ObfuscationAttribute : Attribute
    {
        public bool Exclude { get; set; }
    }
}
