using System;
using System.Reflection;

namespace App.Events {
  internal static class AssemblyInfo {
    public static string GetProduct() {
      return GetProduct(Assembly.GetCallingAssembly());
    }

    public static string GetTitle() {
      return GetTitle(Assembly.GetCallingAssembly());
    }

    public static string GetTitle(Assembly assembly) {
      AssemblyTitleAttribute attribute = GetAttribute<AssemblyTitleAttribute>(assembly);

      if (attribute == null) {
        return string.Empty;
      }

      return attribute.Title;
    }

    public static string GetProduct(Assembly assembly) {
      AssemblyProductAttribute attribute = GetAttribute<AssemblyProductAttribute>(assembly);

      if (attribute == null) {
        return string.Empty;
      }

      return attribute.Product;
    }

    public static string GetCopyright() {
      return GetCopyright(Assembly.GetCallingAssembly());
    }

    public static string GetCopyright(Assembly assembly) {
      AssemblyCopyrightAttribute attribute = GetAttribute<AssemblyCopyrightAttribute>(assembly);

      if (attribute == null) {
        return string.Empty;
      }

      return attribute.Copyright;
    }

    public static Version GetVersion() {
      return GetVersion(Assembly.GetCallingAssembly());
    }

    public static Version GetVersion(Assembly assembly) {
      return assembly.GetName().Version;
    }

    private static T GetAttribute<T>(Assembly assembly) where T : class {
      Object[] attributes = assembly.GetCustomAttributes(typeof(T), true);

      if (attributes == null || attributes.Length == 0) {
        return default(T);
      }

      return attributes[0] as T;
    }
  }
}
