/*
 * Declares a local marker attribute with no members, usable only on classes.
 */
using System;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Class)]
    internal class CompilerGeneratedAttribute: Attribute
    {
    }
}
