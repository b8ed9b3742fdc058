/*
 * Flattens a saved student answer into a JPEG under the ImageRefs\Temp data folder and returns the
 * new image's id. A background PNG and a serialized list of annotation commands are each loaded by
 * id when one is given; a load failure is logged and that input is treated as absent. If neither
 * input loads, nothing is written and Guid.Empty is returned.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using garviNo.Desktop.Annotation;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Utility;
using System.Runtime.Serialization.Formatters.Binary;

namespace garviNo.Desktop
{
    public class ConstructedResponseStudentImageGenerator : IConstructedResponseStudentImageGenerator
    {
        private static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(ConstructedResponseStudentImageGenerator));

        /// <summary>
        /// Guid.Empty for either id means that input is absent and is never looked up. A failed
        /// deserialize or a missing PNG behaves the same way.
        /// </summary>
        public Guid GenerateStudentImage(Guid backgroundImageId, Guid metaCommandsId) {
            Guid studentImageId = Guid.Empty;

            IList<IAnnotationMetaCommand> metaCommands = null;
            Bitmap backgroundImage = null;

            if (metaCommandsId != Guid.Empty) {
                try {
                    using (FileStream input = new FileStream(
                        ApplicationContainer.Instance.ResolveConcrete<IPlatformPathManager>().GetMetaCommandsFilename(metaCommandsId),
                        FileMode.Open,
                        FileAccess.Read)
                        ) {
                        BinaryFormatter formatter = new BinaryFormatter();
                        metaCommands = (IList<IAnnotationMetaCommand>)formatter.Deserialize(input);
                    }
                }
                catch (Exception e) {
                    log.Warn("Failed to load meta commands with id [" + metaCommandsId + "]", e);
                }
            }

            if (backgroundImageId != Guid.Empty) {
                string backgroundImageFilename = ApplicationContainer.Instance.ResolveConcrete<IPlatformPathManager>().GetUniqueDataFilename("ImageRefs", backgroundImageId, ".png");
                if (!File.Exists(backgroundImageFilename)) {
                    log.Warn("Failed to find constructed response background image with id [" + backgroundImageId + "]");
                }
                else {
                    backgroundImage = new Bitmap(backgroundImageFilename);
                }
            }

            // The canvas takes the background's size, or 1024x768 when there is only annotation
            // data. Commands are always loaded with a 1024x768 reference size.
            if (backgroundImage != null || metaCommands != null) {
                DrawingCanvas canvas = new DrawingCanvas();
                if (backgroundImage != null) {
                    canvas.Size = backgroundImage.Size;
                    canvas.SetBackgroundBitmap(backgroundImage);
                }
                else {
                    canvas.Size = new Size(1024, 768);
                }
                if (metaCommands != null) {
                    canvas.LoadAnnotations(metaCommands, 1024, 768);
                }

                Bitmap image = canvas.CreateFinalImage();

                // A fresh id is created for every call, so each result is written to its own file.
                // Errors from saving are not caught here and reach the caller.
                studentImageId = Guid.NewGuid();
                string studentImageFilename = ApplicationContainer.Instance.ResolveConcrete<IPlatformPathManager>().GetUniqueDataFilename("ImageRefs\\Temp", studentImageId, ".jpg");
                image.Save(studentImageFilename, ImageFormat.Jpeg);
                // Disposal happens only after Save, because the canvas still refers to the
                // background bitmap until the image has been written.
                if (backgroundImage != null) {
                    backgroundImage.Dispose();
                }
                image.Dispose();
                canvas.Dispose();
            }

            return studentImageId;
        }
    }
}
