/*
 * Resolves a per-product folder under the user's roaming application data,
 * ApplicationData\Calrilio\<product>, and creates each level that is missing. The product name
 * comes from the AssemblyProductAttribute of the calling assembly, or "Debug" when that is empty.
 * The path is cached, so the assembly of the first caller decides the name for every later call.
 */
using System;
using System.IO;

namespace App.Events {
  internal static class DataFolder {
    private static string cachedFolder;

    public static string GetDataFolder() {
      if (cachedFolder == null) {
        string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Calrilio");

        if (!Directory.Exists(folder)) {
          Directory.CreateDirectory(folder);
        }

        string name = AssemblyInfo.GetProduct(System.Reflection.Assembly.GetCallingAssembly());

        if (string.IsNullOrEmpty(name)) {
          name = "Debug";
        }

        string path = Path.Combine(folder, name);

        if (!Directory.Exists(path)) {
          Directory.CreateDirectory(path);
        }

        cachedFolder = path;
      }

      return cachedFolder;
    }
  }
}
