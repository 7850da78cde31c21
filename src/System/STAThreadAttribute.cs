#if PocketPC
using System;

namespace System
{
    /// <summary>
    /// Local declaration so an entry point marked with this attribute compiles on this framework.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    internal class STAThreadAttribute: Attribute
    {
    }
}
#endif
