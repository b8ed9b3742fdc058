/*
 * Turns constructed-response template types into background bitmaps read from PNG resource files,
 * and shrinks raw image bytes into a URL-encoded Base64 PNG string. GetBackground picks a resource
 * name and passes it to LoadImage, which resolves the path through the platform path manager;
 * DownsampleToBase64 works only on its arguments, and the class keeps no state between calls.
 */
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Services;
using garviNo.Cornerstone.Services.ServiceModel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace garviNo.Desktop
{
    public class ConstructedResponseImaging
    {
        public ConstructedResponseImaging()
        {
        }


        /// <summary>
        /// Maps the template type to a resource name; XYCoordinates loads GraphBackground, and any
        /// type not listed falls through to XYCoordinatesBackground. The caller gets a new Bitmap
        /// and must dispose it, since Image.FromFile keeps the file open until then.
        /// </summary>
        public Bitmap GetBackground(ConstructedResponseBackgroundTemplateType bkgType)
        {
            Bitmap bkgImage = null;

            if (bkgType == ConstructedResponseBackgroundTemplateType.XYCoordinates)
            {
                bkgImage = LoadImage("GraphBackground");
            }
            else if (bkgType == ConstructedResponseBackgroundTemplateType.BlankScreen)
            {
                bkgImage = LoadImage("BlankBackground");
            }
            else if (bkgType == ConstructedResponseBackgroundTemplateType.Handwriting)
            {
                bkgImage = LoadImage("HandwritingBackground");
            }
            else if (bkgType == ConstructedResponseBackgroundTemplateType.Lined)
            {
                bkgImage = LoadImage("LinedBackground");
            }
            else if (bkgType == ConstructedResponseBackgroundTemplateType.VennDiagram)
            {
                bkgImage = LoadImage("VennDiagramBackground");
            }
            else
            {
                bkgImage = LoadImage("XYCoordinatesBackground");
            }

            return bkgImage;
        }


        /// <summary>
        /// Takes a byte array, decodes as an image, downsamples, encodes back to a byte array, converts to
        /// Base64, encodes as a URL and returns the Base 64 URL-encoded bitmap.
        /// </summary>
        public String DownsampleToBase64(IList<byte>dataBuffer, int newMaxWidth, int newMaxHeight)
        {
            String imageBase64 = null;
            // The IList is copied into a plain array because MemoryStream needs a byte[].
            byte[] dataArray = new byte[dataBuffer.Count];
            for(int x = 0; x < dataBuffer.Count; x++)
            {
                dataArray[x] = dataBuffer[x];
            }

            using (MemoryStream ms = new MemoryStream(dataArray))
            using (System.Drawing.Bitmap image = (System.Drawing.Bitmap)System.Drawing.Image.FromStream(ms))
            {
                int newImageWidth = image.Width;
                int newImageHeight = image.Height;
                // The width is limited first, then the height, each keeping the aspect ratio.
                // For example, 2000x1000 with max width 500 becomes 500x250.
                if (newImageWidth > newMaxWidth)
                {
                    newImageWidth = newMaxWidth;
                    float ratio = image.Height / (float) image.Width;
                    newImageHeight = (int)(ratio * newMaxWidth);
                }
                // The height step works on the already width-limited size. Example: 1000x2000 with
                // max 500x500 first becomes 500x1000, then height 500 with ratio 0.5 gives
                // 250x500. Images inside both limits keep their size, since nothing here enlarges
                // them, and the int casts drop fractions.
                if (newImageHeight > newMaxHeight)
                {
                    newImageHeight = newMaxHeight;
                    float ratio = image.Width / (float) image.Height;
                    newImageWidth = (int)(ratio * newMaxHeight);
                }
                // The output is 24-bit RGB, so any alpha channel in the source is lost when it is
                // drawn onto this bitmap.
                using (System.Drawing.Bitmap newImage = new System.Drawing.Bitmap(newImageWidth, newImageHeight, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                {
                    using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(newImage))
                    {
                        graphics.DrawImage(image, new System.Drawing.Rectangle(0, 0, newImage.Width, newImage.Height), new System.Drawing.Rectangle(0, 0, image.Width, image.Height), System.Drawing.GraphicsUnit.Pixel);
                    }

                    byte[] newImageBuffer = null;
                    using (MemoryStream newStream = new MemoryStream())
                    {
                        newImage.Save(newStream, System.Drawing.Imaging.ImageFormat.Png);
                        newImageBuffer = newStream.ToArray();
                    }

                    // Base64 text can contain '+', '/' and '=', which UrlEncode escapes; a
                    // receiver has to URL-decode before Base64-decoding.
                    imageBase64 = System.Web.HttpUtility.UrlEncode(Convert.ToBase64String(newImageBuffer));
                }
            }

            return imageBase64;
        }

        private System.Drawing.Bitmap LoadImage(string filename)
        {
            // Names get the ConstructedResponse folder prefix and .png suffix, so GetBackground's
            // names must match files there.
            string imageFilename = ApplicationContainer.Instance.ResolveConcrete<IPlatformPathManager>().GetResourceFilename("ConstructedResponse/" + filename + ".png");
            return (System.Drawing.Bitmap)System.Drawing.Image.FromFile(imageFilename);
        }
    }
}
