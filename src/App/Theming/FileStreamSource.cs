/*
 * Gives read and write streams for one named file in the application data folder. OpenStream
 * returns null when the file is missing, and SaveStream creates or truncates the file.
 */
#region Using directives

using System.IO;

#endregion


namespace App.Theming {
  internal class FileStreamSource : App.Presentation.IDocumentStreams {
    private string fileName;

    public FileStreamSource(string fileName) {
      this.fileName = fileName;
    }

    private string FilePath {
      get { return Path.Combine(App.Events.DataFolder.GetDataFolder(), fileName); }
    }

    public Stream OpenStream() {
      if(!File.Exists(FilePath))
        return null;
      return new FileStream(FilePath, FileMode.Open, FileAccess.Read);
    }

    public Stream SaveStream() {
      return new FileStream(FilePath, FileMode.Create);
    }
  }
}
