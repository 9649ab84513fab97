/*
 * Pairs a version number with methods that upgrade or downgrade an XElement.
 */
namespace System.Xml.Linq
{
	public interface IXVersionConverter
	{
		int Version { get; }

		XElement UpgradeXml(XElement xml);
		XElement DowngradeXml(XElement xml);
	}
}
