using System.Collections;
using System.Globalization;
using System.Linq;
using System.Text;

namespace ElvaRo.SvgNet.SvgElements
{
	/// <summary>
	/// Base of the SVG elements: the attributes by their SVG names, the child nodes in order, and
	/// the element's SVG text.
	/// </summary>
	internal abstract class SvgElement
	{
		protected Hashtable _atts = new Hashtable();

		protected ArrayList _children = new ArrayList();

		/// <summary>
		/// The SVG tag name.
		/// </summary>
		public abstract string Name { get; }

		public void AddChild(SvgElement child)
		{
			_children.Add(child);
		}

		/// <summary>
		/// The element as SVG: its tag, the attributes that are set (in name order), then its
		/// children. An element without children closes itself.
		/// </summary>
		public virtual string WriteSVGString()
		{
			var sb = new StringBuilder();
			sb.Append('<').Append(Name);
			foreach (string key in _atts.Keys.Cast<string>().OrderBy(k => k, System.StringComparer.Ordinal))
			{
				object value = _atts[key];
				if (value == null)
				{
					continue;
				}
				string text = System.Convert.ToString(value, CultureInfo.InvariantCulture);
				sb.Append(' ').Append(key).Append("=\"").Append(TextNode.Escape(text).Replace("\"", "&quot;")).Append('"');
			}
			if (_children.Count == 0)
			{
				return sb.Append(" />").ToString();
			}
			sb.Append('>');
			foreach (SvgElement child in _children)
			{
				sb.Append(child.WriteSVGString());
			}
			return sb.Append("</").Append(Name).Append('>').ToString();
		}
	}
}
