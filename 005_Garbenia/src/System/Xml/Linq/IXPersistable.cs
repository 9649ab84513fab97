/*
 * Lets an object render itself as an XElement so it can be stored as XML.
 */
namespace System.Xml.Linq
{
	public interface IXPersistable
	{
		XElement ToXml();
	}
}
