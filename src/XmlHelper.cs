using System.Globalization;
using System.Xml;

/// <summary>
/// Typed readers of XML attributes. Numbers are read in the invariant culture ("0.5"). The plain
/// readers expect the attribute to be there; the "Or" readers give their named value when it is
/// missing.
/// </summary>
public static class XmlHelper
{
	/// <summary>
	/// The first child element with the name, or null when there is none or no node at all.
	/// </summary>
	public static XmlNode ChildNode(XmlNode data, string name)
	{
		return (null != data) ? data.SelectSingleNode(name) : null;
	}

	private static string AttributeValue(XmlNode node, string name)
	{
		XmlAttribute attribute = (null != node.Attributes) ? node.Attributes[name] : null;
		return (null != attribute) ? attribute.Value : null;
	}

	public static string StringAttribute(XmlNode node, string name)
	{
		return AttributeValue(node, name);
	}

	public static string StringOrEmptyAttribute(XmlNode node, string name)
	{
		return AttributeValue(node, name) ?? string.Empty;
	}

	public static int IntAttribute(XmlNode node, string name)
	{
		return int.Parse(AttributeValue(node, name), CultureInfo.InvariantCulture);
	}

	public static int IntOrNegativeAttribute(XmlNode node, string name)
	{
		string value = AttributeValue(node, name);
		return (null != value) ? int.Parse(value, CultureInfo.InvariantCulture) : -1;
	}

	public static float FloatAttribute(XmlNode node, string name)
	{
		return float.Parse(AttributeValue(node, name), CultureInfo.InvariantCulture);
	}

	public static float FloatOrNanAttribute(XmlNode node, string name)
	{
		return FloatOr(node, name, float.NaN);
	}

	public static float FloatOrInfinityAttribute(XmlNode node, string name)
	{
		return FloatOr(node, name, float.PositiveInfinity);
	}

	public static float FloatOrNegativeAttribute(XmlNode node, string name)
	{
		return FloatOr(node, name, -1.0f);
	}

	private static float FloatOr(XmlNode node, string name, float missing)
	{
		string value = AttributeValue(node, name);
		return (null != value) ? float.Parse(value, CultureInfo.InvariantCulture) : missing;
	}

	/// <summary>
	/// The enum value named by the attribute, ignoring case.
	/// </summary>
	public static T EnumAttribute<T>(XmlNode node, string name)
	{
		return LangUtils.StringToEnum<T>(AttributeValue(node, name));
	}

	/// <summary>
	/// The enum value named by the node's own name, ignoring case, so &lt;main_hand .../&gt; gives
	/// MAIN_HAND.
	/// </summary>
	public static T EnumAttribute<T>(XmlNode node)
	{
		return LangUtils.StringToEnum<T>(node.Name);
	}
}
