/*
 * Default capability set: only single multiple answer support is on, and the other three flags
 * start false.
 */
namespace Srs.Core
{
   public class SrsCapabilities : ISrsCapabilities
   {
      public SrsCapabilities()
      {
         SupportsSma = true;
      }

      public bool SupportsMultiSelect { get; set; }

      public bool SupportsNumeric { get; set; }

      public bool SupportsShortAnswer { get; set; }

      public bool SupportsSma { get; set; }
   }
}
