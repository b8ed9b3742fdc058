namespace Srs.Core
{
   /// <summary>
   /// Interface used to describe the capabilities of the Response System Type
   /// </summary>
   public interface ISrsCapabilities
   {
      /// <summary>
      /// SrsCapabilities leaves these three flags false by default and sets SupportsSma to true.
      /// </summary>
      bool SupportsMultiSelect { get; set; }
      bool SupportsNumeric { get; set; }
      bool SupportsShortAnswer { get; set; }

      /// <summary>
      /// Gets or Sets if the Specified System supports Single Multiple Answer questions
      /// or not.
      /// </summary>
      bool SupportsSma { get; set; }
   }
}
