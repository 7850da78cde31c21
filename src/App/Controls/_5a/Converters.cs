using System;
using System.Drawing;
using App.Base;

namespace App.Controls._5a {
  /// <summary>
  /// Shows a status value as text: a time span as hours, minutes and seconds ("01:05:09"), any
  /// other value as its own text.
  /// </summary>
  internal class StatusConverter : ValueBinding {
    public StatusConverter()
      : base(ToText, null) {
    }

    static object ToText(object value) {
      if (value is TimeSpan) {
        TimeSpan time = (TimeSpan)value;
        return string.Format("{0:00}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds);
      }
      return value;
    }
  }

  /// <summary>
  /// Turns a flag into a font: the bold form of the given font when true, the font itself when
  /// false.
  /// </summary>
  internal class FontValue : ValueBinding {
    public FontValue(Font font)
      : this(font, new Font(font, FontStyle.Bold)) {
    }

    FontValue(Font font, Font bold)
      : base(flag => (bool)flag ? bold : font, null) {
    }
  }
}
