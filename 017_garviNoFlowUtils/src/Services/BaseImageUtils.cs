/*
 * Static image helpers built on System.Drawing. They resize source images into randomly named temp
 * files, convert between images, files and base64 PNG text (optionally gzip-compressed), download
 * remote images, list gallery files and overlay one image on another. Most paths start from
 * GetResizedImage, whose width and height come from GetImageWidthForQuality and
 * GetImageHeightForQuality. TempImagePath and GalleryPath are static and must be assigned before
 * use. Some methods join TempImagePath by plain string concatenation and others use Path.Combine.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using garviNo.Cornerstone.Utility;
using garviNo.Cornerstone.Configuration;


namespace garviNo.FlowUtils.Services
{
	public static class BaseImageUtils
	{
		public const String DEFAULT_IMAGE_FORMAT = ".png";
		
		/// <summary>
		/// JPEG quality passed to ImageResizer for the low-quality path.
		/// </summary>
		private static int LOW_QUALITY_VALUE = 65;
		
		private static ILog _log;
		
		/// <summary>
		/// Resolves the logger on first use rather than at type initialization.
		/// </summary>
		public static ILog GetLogger ()
		{
			if (_log == null)
			{
				_log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(BaseImageUtils));
			}
			
			return _log;
		}
		
		/// <summary>
		/// Concatenated directly with a random name in GetResizedImage and ResizeImage, so it needs
		/// a trailing separator there.
		/// </summary>
		public static String TempImagePath;
		public static String GalleryPath;
		
		/// <summary>
		/// Returns the path of a resized copy, with .jpg for low quality or .png for high quality.
		/// If the source cannot be loaded, it returns the bare random path without an extension and
		/// writes no file. size is a scale in tenths, as used by GetImageWidthForQuality.
		/// </summary>
		public static string GetResizedImage(String imagePath, int size, bool highQuality)
		{
			string tempFileName = TempImagePath + Path.GetRandomFileName();
			int width;
			int height;
			Image img;
			
			try
			{
				img = Image.FromFile(imagePath);
				width = GetImageWidthForQuality(img, size);
				height = GetImageHeightForQuality(img, size);
			} 
			catch (Exception)
			{
				return tempFileName;
			}
				
			// The low-quality path disposes the loaded image first and lets ImageResizer reopen
			// the source file by path.
			if(!highQuality)
			{
				GetLogger().Debug("Default path: " + TempImagePath);
				GetLogger().Debug("Image path: " + tempFileName);
				GetLogger().Debug("GetResizedImage: preparing low quality image");
				tempFileName += ".jpg";
				img.Dispose();
			
				GenerateLowQualityTempImage(imagePath, tempFileName, width, height);
				
				GetLogger().Debug("GetResizedImage: preparing low quality image DONE");
				return tempFileName;
			}
			else
			{
				GetLogger().Debug("GetResizedImage: preparing high quality image");
			}
			
			tempFileName += DEFAULT_IMAGE_FORMAT;
			bool continueProcess = false;
			
			try {
				using (Bitmap dest = new Bitmap(width, height))
				{
				
				// A resolution of zero or above 96 dpi is stored as 96 dpi. Pixel size is still
				// width by height, so only the metadata changes.
				if(img.HorizontalResolution == 0 || 
	             img.VerticalResolution == 0 ||
	             img.HorizontalResolution > 96 || 
	             img.VerticalResolution > 96
	             )
				{
					// We can only show that the resolution is 96dpi, 
					// but we still scale the image correctly
					dest.SetResolution(96.0f, 96.0f);
				}
				else
				{
					// Sets the resolution of the new image to the same as the old one
					dest.SetResolution(img.HorizontalResolution, img.VerticalResolution);
				}
				
				using (Graphics graphics = Graphics.FromImage(dest))
				{
					graphics.CompositingQuality = CompositingQuality.HighQuality;
					graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
					graphics.SmoothingMode = SmoothingMode.HighQuality;
					graphics.DrawImage(img, 0, 0, dest.Width, dest.Height);
				}
				
				dest.Save(tempFileName);
				continueProcess = true;
				}
			} catch (Exception e) {
				GetLogger().Debug("Error redimensionando la imagen:" + e.Message);
			}
			
			// Runs only when the high-quality attempt threw. It redraws at 72 dpi with default
			// interpolation into the same file name.
			if (!continueProcess)
			{
				try {
					using (Bitmap dest = new Bitmap(width, height))
					{
					dest.SetResolution(72.0f, 72.0f);
					
					using (Graphics graphics = Graphics.FromImage(dest))
					{
						graphics.SmoothingMode = SmoothingMode.HighQuality;
						
						graphics.DrawImage(img, 0, 0, dest.Width, dest.Height);
					}
					dest.Save(tempFileName);
					}
				} catch (Exception e) {
					GetLogger().Debug("Error redimensionando la imagen (baja calidad de interpolación):" + e.Message);
				}
			}
			img.Dispose();
			return tempFileName;
		}
		
		/// <summary>
		/// ImageResizer treats width and height as maximums, so the output keeps the source aspect
		/// ratio within that box.
		/// </summary>
		private static void GenerateLowQualityTempImage(string imagePath, string imageResizedPath, int width, int height)
		{
			ImageResizer.ResizeSettings resizeSettings = new ImageResizer.ResizeSettings();
			resizeSettings.MaxWidth = width;
			resizeSettings.MaxHeight = height;
			resizeSettings.Quality = LOW_QUALITY_VALUE;
			resizeSettings.Format = "jpg";
			ImageResizer.ImageBuilder.Current.Build(imagePath, imageResizedPath, resizeSettings);
		}
		
		/// <summary>
		/// Caps the width at 1200 and then scales it by quality/10. For example, a 2000 px wide
		/// image at quality 5 gives 1200*5/10 = 600, and an 800 px image at quality 10 stays 800.
		/// </summary>
		public static int GetImageWidthForQuality (Image img, int quality)
		{
			int width = img.Width;
			
			if (width > 1200)
			{
				width = 1200;
			}
			
			if (quality == 10)
			{
				return width;
			}
			
			return (width * quality) / 10;
		}
		
		/// <summary>
		/// Keeps the aspect ratio by scaling height with the original width. For example, a
		/// 2000x1500 image at quality 5 gets width 600, so its height is 1500*600/2000 = 450.
		/// </summary>
		public static int GetImageHeightForQuality (Image img, int quality)
		{
			int width = img.Width;
			int scaledWidth = GetImageWidthForQuality(img, quality);
			
			return img.Height * scaledWidth / width;
		}
		
		/// <summary>
		/// A null or empty path yields a blank 1x1 bitmap instead of throwing.
		/// </summary>
		public static Image GetImageFromSrcFile (String srcFile)
		{
			Image img;
			if (srcFile == null || String.IsNullOrEmpty(srcFile))
			{
				img = new Bitmap(1,1);
			}
			else
			{
				img = Image.FromFile(srcFile);
			}
			
			return img;
		}
		
		/// <summary>
		/// Always resizes through the low-quality JPEG path and then re-encodes the result as PNG
		/// base64.
		/// </summary>
		public static String ResizeImageToBase64(String srcFile, int pictureQuality, bool compressed = false)
		{
			String base64Image;
			using (Image scaledImage = Image.FromFile(GetResizedImage(srcFile, pictureQuality, false)))
			{
				base64Image = ImageToBase64(scaledImage, compressed);
			}
			
			GetLogger().Debug("*** IMAGEN SIZE: " + base64Image.Length);
			
			return base64Image;
		}
		
		/// <summary>
		/// Resizes the source, then re-saves it as JPEG or PNG into baseFolder. It returns only the
		/// file name unless returnFullPath is set. On any exception after resizing, it returns the
		/// original srcFile.
		/// </summary>
		public static string ResizeImageToTempFile(String srcFile, int pictureQuality, string baseFolder, bool highQuality, bool returnFullPath = false)
		{
			String tempImageFile = GetResizedImage(srcFile, pictureQuality, highQuality);
			
			try
			{
				String filename;
				using (Image scaledImage = Image.FromFile(tempImageFile))
				{
				
				if (!highQuality)
				{
					filename = ImageToTempJpegFile(scaledImage, baseFolder);
				}
				else
				{
					filename = ImageToTempPngFile(scaledImage, baseFolder);
				}
				}
				
				return returnFullPath ? filename : Path.GetFileName(filename);
			}			
			catch (Exception)
			{
			}
			
			return srcFile;
		}
		
		public static String ImageToTempPngFile(Image img, string baseFolder)
		{
			String tempFile = GetTempFile(DEFAULT_IMAGE_FORMAT, baseFolder);
			
			FileStream fs = new FileStream (tempFile, FileMode.Create);
			img.Save(fs, ImageFormat.Png);
			
			fs.Close();
			
			return tempFile;
		}
		
		public static String ImageToTempJpegFile(Image img, string baseFolder)
		{
			String tempFile = GetTempFile(".jpeg", baseFolder);
			
			FileStream fs = new FileStream (tempFile, FileMode.Create);
			img.Save(fs, ImageFormat.Jpeg);
			
			fs.Close();
			
			return tempFile;
		}
		
		/// <summary>
		/// Falls back to TempImagePath when baseFolder is empty. A new random name is drawn while a
		/// directory with the candidate name exists.
		/// </summary>
		private static String GetTempFile (String fileExtension, string baseFolder)
		{
			string path = !String.IsNullOrEmpty(baseFolder)? baseFolder : TempImagePath;
			fileExtension = !String.IsNullOrEmpty(fileExtension)? fileExtension : string.Empty;
			string file = Path.Combine(path, Path.GetRandomFileName())+fileExtension;
			
			while (Directory.Exists (file))
			{
				file = Path.Combine(path, Path.GetRandomFileName())+fileExtension;
			}
			
			return file;
		}
		
		/// <summary>
		/// Expects base64 text. When compressed is set, the text is treated as base64 of gzip data.
		/// If decompression throws, the plain decoded bytes are used instead.
		/// </summary>
		public static Image Base64ToImage(String base64String, bool compressed = false)
		{
			byte[] imageBytes = null;
			imageBytes = Convert.FromBase64String(base64String);
			
			try
			{
				if (compressed)
				{
					imageBytes = Decompress(base64String);
				}
			}
			catch (Exception)
			{
			}
			
			MemoryStream ms = new MemoryStream(imageBytes, 0, imageBytes.Length);
			
			ms.Write(imageBytes, 0, imageBytes.Length);
			
			return Image.FromStream(ms, true);
		}
		
		/// <summary>
		/// Downloads the URL and stores it as a PNG temp file. It returns an empty string if the
		/// download or decode fails.
		/// </summary>
		public static string UrlRemoteImageToTempImageFile(string urlImage, string baseFolder = null)
		{
			string path = !String.IsNullOrEmpty(baseFolder)? baseFolder : TempImagePath;
			string tempFile = String.Empty;
			
			try
			{
				using (System.Net.WebClient wc = new System.Net.WebClient())
				using (Stream stream = wc.OpenRead(urlImage))
				{
				
				if (stream != null)
				{
					using (var image = Image.FromStream(stream))
					{
						tempFile = ImageToTempPngFile(image, path);
					}
				}
				}
			}
			catch(Exception ex)
			{
				GetLogger().Debug("Exception on UrlImageToTempImageFile -> Base64ToImage -->" + ex);
			}
			
			return tempFile;
		}
		
		/// <summary>
		/// Decodes base64 into a PNG file. If either side exceeds 1200 px, it returns a low-quality
		/// resized JPEG instead. For example, a 2400x1800 image becomes 1200x900. It returns an
		/// empty string on failure.
		/// </summary>
		public static string Base64ToTempImageFile(String base64String, string baseFolder = null, bool compressed = false)
		{
			string file;
			
			if (string.IsNullOrEmpty(baseFolder))
			{
				file = GetTempFile(DEFAULT_IMAGE_FORMAT, baseFolder);
			}
			else
			{
				// baseFolder is concatenated without a separator, so it must end with one for the
				// file to land inside it.
				file = baseFolder + Path.GetRandomFileName() + DEFAULT_IMAGE_FORMAT;
				while (File.Exists(file))
				{
					file = baseFolder + Path.GetRandomFileName() + DEFAULT_IMAGE_FORMAT;
				}
			}
			
			string tempImageFile = String.Empty;
			
			try
			{
				Image img = Base64ToImage(base64String, compressed);
				
				if(img != null)
				{
					img.Save(file);
					
					if (img.Width > 1200 || img.Height > 1200)
					{
						tempImageFile = GetResizedImage(file, 10, false);
					}
					else
					{
						tempImageFile = file;
					}
				}
			}
			catch(Exception ex)
			{
				GetLogger().Debug("Exception on Base64ToTempImageFile -> Base64ToImage -->" + ex);
			}
			
			return tempImageFile;
		}
		
		public static String FilenameToBase64 (String fname, bool compressed = false)
		{
			Image img = GetImageFromSrcFile(fname);
			
			return ImageToBase64(img, compressed);
		}
		
		/// <summary>
		/// The uncompressed result is base64 of PNG bytes. The compressed result is base64 of those
		/// bytes gzipped, which Base64ToImage reverses.
		/// </summary>
		public static String ImageToBase64(Image img, bool compressed = false)
		{
			MemoryStream ms = new MemoryStream();
			img.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
			byte[] bytes = ms.ToArray();
			String base64String = Convert.ToBase64String(bytes);

			if(compressed)
			{
				return Compress(bytes);
			}
			
			return base64String;
		}

		public static string Compress(byte[] bytes)
		{
			using (var msi = new MemoryStream(bytes))
			using (var mso = new MemoryStream()) {
				using (var gs = new System.IO.Compression.GZipStream(mso, System.IO.Compression.CompressionMode.Compress)) {
					msi.CopyTo(gs);
				}

				return Convert.ToBase64String(mso.ToArray());
			}
		}

		/// <summary>
		/// Inverse of Compress: base64-decodes the text, then gunzips it to raw bytes.
		/// </summary>
		public static byte[] Decompress(string s)
		{
			var bytes = Convert.FromBase64String(s);
			using (var msi = new MemoryStream(bytes))
			using (var mso = new MemoryStream()) {
				using (var gs = new System.IO.Compression.GZipStream(msi, System.IO.Compression.CompressionMode.Decompress)) {
					gs.CopyTo(mso);
				}

				return mso.ToArray();
			}
		}

		/// <summary>
		/// Lists top-level .png, then .jpg, then .jpeg files in GalleryPath, in that order.
		/// </summary>
		public static string[] GetGalleryImagePaths()
		{
			string galleryPath = GalleryPath;
			string[] PNGFilePaths = Directory.GetFiles(galleryPath, "*.png", SearchOption.TopDirectoryOnly);
			string[] JPGFilePaths = Directory.GetFiles(galleryPath, "*.jpg", SearchOption.TopDirectoryOnly);
			string[] JPEGFilePaths = Directory.GetFiles(galleryPath, "*.jpeg", SearchOption.TopDirectoryOnly);

			int totalArraySize = PNGFilePaths.Length + JPGFilePaths.Length + JPEGFilePaths.Length;
			string[] allFilePaths = new string[totalArraySize];

			int i = 0;

			foreach(string s in PNGFilePaths)
			{
				if(!string.IsNullOrWhiteSpace(s)){
					allFilePaths[i] = s;
					i += 1;
				}
			}

			foreach(string s in JPGFilePaths)
			{
				if(!string.IsNullOrWhiteSpace(s)){
					allFilePaths[i] = s;
					i += 1;
				}
			}

			foreach(string s in JPEGFilePaths)
			{
				if(!string.IsNullOrWhiteSpace(s)){
					allFilePaths[i] = s;
					i += 1;
				}
			}

			return allFilePaths;
		}

		/// <summary>
		/// Draws the first image at full size, then the second centred but shifted 5 px up and
		/// left. For example, a 20x20 image on a 100x100 base lands at 50-(10+5) = 35. Returns the
		/// saved PNG path, or an empty string if saving fails.
		/// </summary>
		public static string MergeImagesInBase64(String base64Image1, String base64Image2)
		{
			Image image1 = Base64ToImage(base64Image1);
			Image image2 = Base64ToImage(base64Image2);

			int width = image1.Width;
			int height = image1.Height;

			using (image1)
			{
				using (Bitmap bitmap = new Bitmap(width, height))
				{
					using (Graphics g = Graphics.FromImage(bitmap))
					{
						g.InterpolationMode = InterpolationMode.HighQualityBicubic;

						g.DrawImage(image1, new Rectangle(0, 0, width, height),
						            new Rectangle(0, 0, image1.Width, image1.Height),
						            GraphicsUnit.Pixel);

						g.DrawImage(image2, bitmap.Width/2-(image2.Width/2+5), bitmap.Height/2-(image2.Height/2+5));
						g.Save();
					}

					try
					{
						string tmpImagePath = Path.Combine(TempImagePath, Path.GetRandomFileName())+DEFAULT_IMAGE_FORMAT;

						bitmap.Save(tmpImagePath, ImageFormat.Png);

						return tmpImagePath;
					} 
					catch (Exception ex) 
					{
						GetLogger().Debug("Merge images error: --> " + ex);
						return String.Empty;
					}
				}
			}
		}

		/// <summary>
		/// Stretches to exactly width by height without keeping the aspect ratio. The output name
		/// has no extension.
		/// </summary>
		public static string ResizeImage(string src, int width, int height)
		{
			string tempFileName = TempImagePath + Path.GetRandomFileName();
			using (Image img = Image.FromFile(src))
			using (Bitmap destImg = new Bitmap(width, height))
			{

			using (Graphics graphics = Graphics.FromImage(destImg))
			{
				graphics.CompositingQuality = CompositingQuality.HighSpeed;
				graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
				graphics.CompositingMode = CompositingMode.SourceCopy;
				graphics.DrawImage(img, 0, 0, width, height);
			}

			destImg.Save(tempFileName);
			}

			return tempFileName;
		}


	}
}
