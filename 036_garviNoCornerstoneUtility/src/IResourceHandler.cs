/*
 * Reads files embedded in assemblies and returns each one as an XML document, a string or a
 * stream.
 */
#region Using

using System;
using System.IO;
using System.Reflection;
using System.Xml;

#endregion

namespace garviNo.Cornerstone.Utility
{
    public interface IResourceHandler
	{
		XmlDocument GetEmbeddedXml(Type type, string filename);

		string GetEmbeddedString(Type type, string filename);

		/// <summary>
		/// The stream overloads differ only in how the assembly is given: by a type, by the
		/// Assembly object, or by its name.
		/// </summary>
		Stream GetEmbeddedFile(Type type, string filename);

		Stream GetEmbeddedFile(Assembly assembly, string filename);

		Stream GetEmbeddedFile(string assemblyName, string filename);
	}
}
