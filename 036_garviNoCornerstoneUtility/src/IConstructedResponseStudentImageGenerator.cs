using System;

namespace garviNo.Cornerstone.Utility
{
    /// <summary>
    /// Generates an image for the student that takes the constructed response
    /// background image and overlays it with annotations.
    /// </summary>
   public interface IConstructedResponseStudentImageGenerator
   {
      /// <summary>
      /// Creates a student image.
      /// </summary>
      /// <param name="backgroundImageId">The background image id.</param>
      /// <param name="metaCommandsId">The meta commands id.</param>
      /// <returns>The generated image id.</returns>
      Guid GenerateStudentImage(Guid backgroundImageId, Guid metaCommandsId);
   }
}
