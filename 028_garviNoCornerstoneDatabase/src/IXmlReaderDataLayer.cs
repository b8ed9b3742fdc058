/*
 * Produces an XmlReader from a database command.
 */
using System.Data;
using System.Xml;

namespace garviNo.Cornerstone.Database
{
	public interface IXmlReaderDataLayer
	{
		XmlReader CreateXmlReader(IDbCommand cmd);
	}
}
