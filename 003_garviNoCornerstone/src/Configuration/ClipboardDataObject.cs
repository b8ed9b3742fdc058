/*
 * Collects content keyed by clipboard format; getData returns the live dictionary, not a copy.
 */
using System;
using System.Collections.Generic;

namespace garviNo.Cornerstone.Configuration
{
   public class ClipboardDataObject
   {
      public enum Formats { HTML, HTML_EXT, FILE, FILE_ARRAY, STRING, URL };

      private Dictionary<Formats, object> data = new Dictionary<Formats, Object>();

      public ClipboardDataObject()
      { }

      /// <summary>
      /// Dictionary.Add throws ArgumentException when the same format is added twice.
      /// </summary>
      public void addData(Formats format, Object content)
      { data.Add(format, content);}

      public Dictionary<Formats, Object> getData()
      { return data; }
   }
}
