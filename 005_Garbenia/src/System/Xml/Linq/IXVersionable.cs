/*
 * Lets an object supply the XVersioner that handles its XML versions.
 */
namespace System.Xml.Linq
{
	public interface IXVersionable
	{
		XVersioner GetVersioner();
	}
}
