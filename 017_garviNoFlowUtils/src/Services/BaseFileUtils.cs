/*
 * Static helpers that write a byte array, a MemoryStream's whole contents regardless of its
 * position, or a string to a file, replacing any existing file.
 */
using System;
using System.IO;

namespace garviNo.FlowUtils.Services
{
	public class BaseFileUtils
	{
		public BaseFileUtils () {}

		public static void SaveBufferToFile(byte[] buffer, String FileName)
		{
			File.WriteAllBytes(FileName, buffer);
		}
		public static void SaveMemoryStreamToFile(MemoryStream ms, String fileName)
		{
			File.WriteAllBytes(fileName, ms.ToArray());
		}

		public static void SaveStringToFile(String stream, String fileName)
		{
			File.WriteAllText(fileName, stream);
		}
	}
}
