#region Using Directives

using System;
using System.Reflection;
using System.IO;
using System.Xml;

#endregion

namespace garviNo.Cornerstone.Utility
{
    public class ResourceHandler : IResourceHandler
    {
        #region Enums
        #endregion

        #region Delegates
        #endregion

        #region Events
        #endregion

        #region Methods

        #region Constructors

        public ResourceHandler()
        {
        }

        #endregion

        #region Properties
        #endregion

        /// <summary>
        /// Get a stream from the embedded resources of the named assembly.
        /// Note that the final string passed in should be qualified by the frist parts of the 
        /// namespace (ex. 'Timeline.Resources.FileName.xml' will return the file called FileName.xml
        /// in the folder called Timeline.Resources.
        /// </summary>
        /// <param name="assemblyName">The name of the assembly holding the resource.</param>
        /// <param name="filename">The name of the file to get, including the full (period delimmited) path (the file name and the first
        /// part of the namespace).</param>
        /// <returns>A stream with the file's contents.</returns>
        public Stream GetEmbeddedFile ( string assemblyName, string filename )
        {
            // Assembly.Load throws FileNotFoundException when no assembly of that name can be
            // found.
            Assembly thisAssembly = Assembly.Load(assemblyName);

            // The resource name is built as assemblyName + "." + filename. It only resolves when
            // the assembly name is also the root namespace of the resource.
            Stream fileStream = thisAssembly.GetManifestResourceStream(assemblyName + "." + filename);
            // A missing resource throws rather than returning null.
            if (fileStream == null)
                throw new Exception("Could not locate embedded resource [" + filename + "] in assembly [" + assemblyName + "]");
            
            // The caller owns the returned stream and must dispose it.
            return fileStream;
        }
        
        public Stream GetEmbeddedFile(Assembly assembly, string filename)
        {
            string assemblyName = assembly.GetName().Name;
            return GetEmbeddedFile(assemblyName, filename);
        }
        
        public Stream GetEmbeddedFile(Type type, string filename)
        {
            string assemblyName = type.Assembly.GetName().Name;
            return GetEmbeddedFile(assemblyName, filename);
        }
        
        public XmlDocument GetEmbeddedXml(Type type, string filename)
        {
            XmlDocument xmlDoc = null;
            using (Stream stream = GetEmbeddedFile(type, filename))
            using (XmlTextReader xmlTextReader = new XmlTextReader(stream))
            {
                // With no resolver, DTDs and external entities named in the resource are not
                // fetched.
                xmlTextReader.XmlResolver = null;
                xmlDoc = new XmlDocument();
                xmlDoc.Load(xmlTextReader);
            }
            return xmlDoc;
        }

        public string GetEmbeddedString(Type type, string filename)
        {
            string fileContents = string.Empty;
            using (Stream stream = GetEmbeddedFile(type, filename))
            using (StreamReader streamReader = new StreamReader(stream))
            {
                // Decoded as UTF-8 unless a byte order mark names another encoding.
                fileContents = new StreamReader(stream).ReadToEnd();
            }
            return fileContents;
        }
        
        #endregion

        #region Fields and Consts
        #endregion
    }
}
