/*
 * Defines the element types used to build an SVG document tree for chart export. Each class
 * derives from SvgElement or SvgStyledElement, supplies its tag through an overridden ElementName,
 * and exposes typed properties that store values in the inherited Attributes collection and cast
 * them back on read. Every tag and attribute key comes from SvgStrings.Get with a numeric index,
 * so no key text is written here. The text-bearing classes keep their content in an SvgTextNode
 * child at index 0. The linkable classes hand link handling to SvgLink. Constructors only assign
 * properties, so any element can also be built empty and filled in later through its setters.
 */
using ElvaRo.SvgNet.SvgElements;
using ElvaRo.SvgNet.SvgTypes;
namespace Arction.WinForms.Charting.Export.Svg
{
	/// <summary>
	/// Line element.
	/// </summary>
	internal class SvgLine : SvgStyledElement
	{
		/// <summary>
		/// The parameterless constructor sets no attributes, so X1, Y1, X2 and Y2 stay unset until
		/// they are assigned.
		/// </summary>
		public SvgLine()
		{
		}

		/// <summary>
		/// Assigns the four end-point coordinates through the property setters, so the values land
		/// in Attributes just as if they had been set one by one after construction.
		/// </summary>
		public SvgLine(SvgLength x1, SvgLength y1, SvgLength x2, SvgLength y2)
		{
			X1 = x1;
			Y1 = y1;
			X2 = x2;
			Y2 = y2;
		}

		public override string ElementName
		{
			// The tag written for this element is whatever SvgStrings.Get returns for this index.
			// Every class below uses the same lookup pattern.
			get { return SvgStrings.Get(6034); }
		}

		public SvgLength X1
		{
			// The getter reads the stored object and casts it to SvgLength, so the cast throws
			// InvalidCastException if some other type was stored under this key.
			get { return (SvgLength)Attributes[SvgStrings.Get(6114)]; }
			// Each setter stores the given value in Attributes under the key that SvgStrings.Get
			// returns for its index. Nothing is validated on the way in.
			set { Attributes[SvgStrings.Get(6619)] = value; }
		}

		public SvgLength Y1
		{
			get { return (SvgLength)Attributes[SvgStrings.Get(6622)]; }
			set { Attributes[SvgStrings.Get(6621)] = value; }
		}

		public SvgLength X2
		{
			get { return (SvgLength)Attributes[SvgStrings.Get(6713)]; }
			set { Attributes[SvgStrings.Get(6716)] = value; }
		}

		public SvgLength Y2
		{
			get { return (SvgLength)Attributes[SvgStrings.Get(6707)]; }
			set { Attributes[SvgStrings.Get(6710)] = value; }
		}
	}

	/// <summary>
	/// Filter element.
	/// </summary>
	internal class SvgFilter : SvgElement
	{
		/// <summary>
		/// Leaves the filter region unset, like the other parameterless constructors.
		/// </summary>
		public SvgFilter()
		{
		}

		/// <summary>
		/// Fills in the filter region: origin X and Y first, then Width and Height, each through
		/// its own setter.
		/// </summary>
		public SvgFilter(SvgLength x, SvgLength y, SvgLength width, SvgLength height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}

		public override string ElementName
		{
			get { return SvgStrings.Get(6709); }
		}

		public SvgLength Width
		{
			get { return (SvgLength)Attributes[SvgStrings.Get(6700)]; }
			set { Attributes[SvgStrings.Get(6694)] = value; }
		}

		public SvgLength Height
		{
			get { return (SvgLength)Attributes[SvgStrings.Get(6680)]; }
			set { Attributes[SvgStrings.Get(6675)] = value; }
		}

		public SvgLength X
		{
			get { return (SvgLength)Attributes[SvgStrings.Get(6666)]; }
			set { Attributes[SvgStrings.Get(6664)] = value; }
		}

		public SvgLength Y
		{
			get { return (SvgLength)Attributes[SvgStrings.Get(6751)]; }
			set { Attributes[SvgStrings.Get(6787)] = value; }
		}

		public string FilterUnits
		{
			// FilterUnits, PrimitiveUnits and FilterResolution hold plain strings. The getters
			// only cast the stored object to string, and nothing checks that the text is an
			// allowed value.
			get { return (string)Attributes[SvgStrings.Get(6785)]; }
			set { Attributes[SvgStrings.Get(6911)] = value; }
		}

		public string PrimitiveUnits
		{
			get { return (string)Attributes[SvgStrings.Get(6901)]; }
			set { Attributes[SvgStrings.Get(6881)] = value; }
		}

		public string FilterResolution
		{
			get { return (string)Attributes[SvgStrings.Get(6877)]; }
			set { Attributes[SvgStrings.Get(6860)] = value; }
		}
	}

	/// <summary>
	/// Group element.
	/// </summary>
	internal class SvgGroup : SvgStyledElement
	{
		/// <summary>
		/// A group with no id; only the overload below passes anything to the base constructor.
		/// </summary>
		public SvgGroup()
		{
		}

		/// <summary>
		/// Passes the id straight to the base constructor. This class adds no attributes of its
		/// own, only its tag.
		/// </summary>
		public SvgGroup(string id) : base(id)
		{
		}

		public override string ElementName
		{
			get { return SvgStrings.Get(6975); }
		}
	}

	/// <summary>
	/// Switch element.
	/// </summary>
	internal class SvgSwitch : SvgStyledElement
	{
		public SvgSwitch()
		{
		}

		/// <summary>
		/// Same pattern as the group: the id goes to the base, and the element differs from a group
		/// only by its tag.
		/// </summary>
		public SvgSwitch(string id) : base(id)
		{
		}

		public override string ElementName
		{
			get { return SvgStrings.Get(6973); }
		}
	}

	/// <summary>
	/// Definitions element.
	/// </summary>
	internal class SvgDefinitions : SvgElement
	{
		/// <summary>
		/// Definitions derive directly from SvgElement rather than SvgStyledElement, as do the
		/// filter, clip path, mask, root and symbol classes.
		/// </summary>
		public SvgDefinitions()
		{
		}

		public SvgDefinitions(string id) : base(id)
		{
		}

		public override string ElementName
		{
			get { return SvgStrings.Get(6963); }
		}
	}

	/// <summary>
	/// Clip path element.
	/// </summary>
	internal class SvgClipPath : SvgElement
	{
		public SvgClipPath()
		{
		}

		/// <summary>
		/// Forwards the id to the base constructor. No attributes are set by this class.
		/// </summary>
		public SvgClipPath(string id) : base(id)
		{
		}

		public override string ElementName
		{
			get { return SvgStrings.Get(6925); }
		}
	}

	/// <summary>
	/// Anchor (hyperlink) element.
	/// </summary>
	internal class SvgAnchor : SvgStyledElement, ISvgLinkable
	{
		public SvgAnchor()
		{
		}

		/// <summary>
		/// Stores the target text directly in Attributes through Href, without going through
		/// SvgLink.
		/// </summary>
		public SvgAnchor(string href)
		{
			Href = href;
		}

		public override string ElementName
		{
			get { return SvgStrings.Get(6994); }
		}

		public SvgLink Link
		{
			// Builds a new SvgLink around this element on every read instead of returning a stored
			// object.
			get { return new SvgLink(this); }
			// The setter passes this element to the link's ApplyTo. A null value throws
			// NullReferenceException before anything is written.
			set { value.ApplyTo(this); }
		}

		public string Href
		{
			get { return (string)Attributes[SvgStrings.Get(6992)]; }
			set { Attributes[SvgStrings.Get(7075)] = value; }
		}

		public string Target
		{
			get { return (string)Attributes[SvgStrings.Get(7042)]; }
			// Target is kept as an unchecked string, like Href.
			set { Attributes[SvgStrings.Get(7430)] = value; }
		}
	}

	/// <summary>
	/// Mask element.
	/// </summary>
	internal class SvgMask : SvgElement
	{
		public SvgMask()
		{
		}

		/// <summary>
		/// The mask takes only an id. Any content has to be added as children.
		/// </summary>
		public SvgMask(string id) : base(id)
		{
		}

		public override string ElementName
		{
			get { return SvgStrings.Get(7545); }
		}
	}

	/// <summary>
	/// Element with a freely given element name.
	/// </summary>
	internal class SvgCustomElement : SvgElement
	{
		/// <summary>
		/// Holds the tag that ElementName returns. A constructor sets it once, and nothing in this
		/// class changes it afterwards.
		/// </summary>
		private string elementName;

		public SvgCustomElement()
		{
			// Without a given name, the tag falls back to the SvgStrings entry at this index.
			elementName = SvgStrings.Get(7538);
		}

		public SvgCustomElement(string name)
		{
			// The name is kept as passed, with no validation, so ElementName returns a null or
			// empty name unchanged.
			elementName = name;
		}

		public override string ElementName
		{
			get { return elementName; }
		}
	}

	/// <summary>
	/// Linear gradient element.
	/// </summary>
	internal class SvgLinearGradient : SvgStyledElement
	{
		public SvgLinearGradient()
		{
		}

		/// <summary>
		/// Sets the gradient vector end points in the same X1, Y1, X2, Y2 order as SvgLine.
		/// </summary>
		public SvgLinearGradient(SvgLength x1, SvgLength y1, SvgLength x2, SvgLength y2)
		{
			X1 = x1;
			Y1 = y1;
			X2 = x2;
			Y2 = y2;
		}

		public override string ElementName
		{
			get { return SvgStrings.Get(7523); }
		}

		public SvgLength X1
		{
			get { return (SvgLength)Attributes[SvgStrings.Get(7499)]; }
			set { Attributes[SvgStrings.Get(7489)] = value; }
		}

		public SvgLength Y1
		{
			get { return (SvgLength)Attributes[SvgStrings.Get(7492)]; }
			set { Attributes[SvgStrings.Get(7611)] = value; }
		}

		public SvgLength X2
		{
			get { return (SvgLength)Attributes[SvgStrings.Get(7614)]; }
			set { Attributes[SvgStrings.Get(7613)] = value; }
		}

		public SvgLength Y2
		{
			get { return (SvgLength)Attributes[SvgStrings.Get(7600)]; }
			set { Attributes[SvgStrings.Get(7607)] = value; }
		}

		public string GradientUnits
		{
			get { return (string)Attributes[SvgStrings.Get(7594)]; }
			set { Attributes[SvgStrings.Get(7588)] = value; }
		}

		/// <summary>
		/// GradientTransform stores an SvgTransform object rather than text. How that object is
		/// written out is left to its own type.
		/// </summary>
		public SvgTransform GradientTransform
		{
			get { return (SvgTransform)Attributes[SvgStrings.Get(7743)]; }
			set { Attributes[SvgStrings.Get(961)] = value; }
		}

		public string SpreadMethod
		{
			// SpreadMethod is a free string, cast back on read.
			get { return (string)Attributes[SvgStrings.Get(1079)]; }
			set { Attributes[SvgStrings.Get(1056)] = value; }
		}
	}

	/// <summary>
	/// Radial gradient element.
	/// </summary>
	internal class SvgRadialGradient : SvgStyledElement
	{
		/// <summary>
		/// The radial gradient has only a parameterless constructor, so its centre, radius and
		/// focal point must all be set through the properties.
		/// </summary>
		public SvgRadialGradient()
		{
		}

		public override string ElementName
		{
			get { return SvgStrings.Get(1053); }
		}

		public SvgLength Cx
		{
			get { return (SvgLength)Attributes[SvgStrings.Get(1036)]; }
			set { Attributes[SvgStrings.Get(1027)] = value; }
		}

		public SvgLength Cy
		{
			get { return (SvgLength)Attributes[SvgStrings.Get(1030)]; }
			set { Attributes[SvgStrings.Get(1029)] = value; }
		}

		public SvgLength R
		{
			get { return (SvgLength)Attributes[SvgStrings.Get(1144)]; }
			set { Attributes[SvgStrings.Get(1150)] = value; }
		}

		/// <summary>
		/// Fx and Fy hold the focal point apart from Cx and Cy. Nothing here copies the centre into
		/// them when only the centre is set.
		/// </summary>
		public SvgLength Fx
		{
			get { return (SvgLength)Attributes[SvgStrings.Get(1148)]; }
			set { Attributes[SvgStrings.Get(1139)] = value; }
		}

		public SvgLength Fy
		{
			get { return (SvgLength)Attributes[SvgStrings.Get(1142)]; }
			set { Attributes[SvgStrings.Get(1141)] = value; }
		}

		public string GradientUnits
		{
			get { return (string)Attributes[SvgStrings.Get(1128)]; }
			set { Attributes[SvgStrings.Get(1114)] = value; }
		}

		public SvgTransform GradientTransform
		{
			get { return (SvgTransform)Attributes[SvgStrings.Get(1210)]; }
			set { Attributes[SvgStrings.Get(1192)] = value; }
		}

		public string SpreadMethod
		{
			get { return (string)Attributes[SvgStrings.Get(1182)]; }
			set { Attributes[SvgStrings.Get(1163)] = value; }
		}
	}

	/// <summary>
	/// Gradient stop element.
	/// </summary>
	internal class SvgGradientStop : SvgStyledElement
	{
		public SvgGradientStop()
		{
		}

		/// <summary>
		/// Splits the color in two: the color itself goes into Style and its alpha becomes a
		/// separate opacity attribute.
		/// </summary>
		public SvgGradientStop(SvgLength offset, SvgColor color)
		{
			Offset = offset;
			// Puts the color into the element's Style under the key that SvgStrings.Get returns
			// for this index, not into Attributes.
			Style.Set(SvgStrings.Get(735), color);
			// Turns the alpha byte into a fraction from 0 to 1. For example, an alpha of 128 gives
			// 128 / 255 ≈ 0.502, 255 gives 1 and 0 gives 0. Dividing by 255f keeps the fraction;
			// integer division would floor every alpha below 255 to 0.
			StopOpacity = (SvgLength)(color.Color.A / 255f);
		}

		public override string ElementName
		{
			get { return SvgStrings.Get(829); }
		}

		public SvgLength StopOpacity
		{
			get { return (SvgLength)Attributes[SvgStrings.Get(822)]; }
			set { Attributes[SvgStrings.Get(806)] = value; }
		}

		public SvgLength Offset
		{
			get { return (SvgLength)Attributes[SvgStrings.Get(872)]; }
			set { Attributes[SvgStrings.Get(844)] = value; }
		}
	}

	/// <summary>
	/// Pattern element.
	/// </summary>
	internal class SvgPattern : SvgStyledElement
	{
		public SvgPattern()
		{
		}

		/// <summary>
		/// Sizes the pattern tile and sets its viewBox, but leaves the tile origin unset.
		/// </summary>
		public SvgPattern(SvgLength width, SvgLength height, SvgNumberList viewBox)
		{
			Width = width;
			Height = height;
			ViewBox = viewBox;
		}

		/// <summary>
		/// The five-argument form also sets the tile origin X and Y before the size and viewBox.
		/// </summary>
		public SvgPattern(SvgLength x, SvgLength y, SvgLength width, SvgLength height, SvgNumberList viewBox)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
			ViewBox = viewBox;
		}

		public override string ElementName
		{
			get { return SvgStrings.Get(959); }
		}

		public SvgLength Width
		{
			get { return (SvgLength)Attributes[SvgStrings.Get(923)]; }
			set { Attributes[SvgStrings.Get(925)] = value; }
		}

		public SvgLength Height
		{
			get { return (SvgLength)Attributes[SvgStrings.Get(919)]; }
			set { Attributes[SvgStrings.Get(910)] = value; }
		}

		public SvgLength X
		{
			get { return (SvgLength)Attributes[SvgStrings.Get(897)]; }
			set { Attributes[SvgStrings.Get(903)] = value; }
		}

		public SvgLength Y
		{
			get { return (SvgLength)Attributes[SvgStrings.Get(901)]; }
			set { Attributes[SvgStrings.Get(1019)] = value; }
		}

		public SvgNumberList ViewBox
		{
			// ViewBox holds an SvgNumberList object, and the number of entries in it is not
			// checked here.
			get { return (SvgNumberList)Attributes[SvgStrings.Get(1017)]; }
			set { Attributes[SvgStrings.Get(1009)] = value; }
		}

		public string PatternUnits
		{
			get { return (string)Attributes[SvgStrings.Get(1001)]; }
			set { Attributes[SvgStrings.Get(989)] = value; }
		}

		public string PatternContentUnits
		{
			get { return (string)Attributes[SvgStrings.Get(1256)]; }
			set { Attributes[SvgStrings.Get(1253)] = value; }
		}

		public string PreserveAspectRatio
		{
			get { return (string)Attributes[SvgStrings.Get(1238)]; }
			set { Attributes[SvgStrings.Get(1338)] = value; }
		}

		public SvgTransform PatternTransform
		{
			// PatternTransform stores an SvgTransform object, like GradientTransform on the
			// gradients.
			get { return (SvgTransform)Attributes[SvgStrings.Get(1326)]; }
			set { Attributes[SvgStrings.Get(1311)] = value; }
		}
	}

	/// <summary>
	/// Rectangle element.
	/// </summary>
	internal class SvgRectangle : SvgStyledElement
	{
		public SvgRectangle()
		{
		}

		/// <summary>
		/// Sets the origin first, then the size, all through the setters below.
		/// </summary>
		public SvgRectangle(SvgLength x, SvgLength y, SvgLength width, SvgLength height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}

		public override string ElementName
		{
			get { return SvgStrings.Get(1156); }
		}

		public SvgLength X
		{
			get { return (SvgLength)Attributes[SvgStrings.Get(1273)]; }
			set { Attributes[SvgStrings.Get(1276)] = value; }
		}

		public SvgLength Y
		{
			get { return (SvgLength)Attributes[SvgStrings.Get(1267)]; }
			set { Attributes[SvgStrings.Get(1270)] = value; }
		}

		public SvgLength Width
		{
			get { return (SvgLength)Attributes[SvgStrings.Get(1269)]; }
			set { Attributes[SvgStrings.Get(1405)] = value; }
		}

		public SvgLength Height
		{
			get { return (SvgLength)Attributes[SvgStrings.Get(1392)]; }
			set { Attributes[SvgStrings.Get(1399)] = value; }
		}
	}

	/// <summary>
	/// Blend effect element.
	/// </summary>
	internal class SvgBlendEffect : SvgStyledElement
	{
		public SvgBlendEffect()
		{
		}

		public override string ElementName
		{
			get { return SvgStrings.Get(1466); }
		}

		/// <summary>
		/// The setter stores the enum as its ToString() name, while the getter parses the stored
		/// name back to SvgBlendMode.
		/// </summary>
		public SvgBlendMode Mode
		{
			// If the stored value is null, Enum.Parse throws ArgumentNullException. If it is
			// neither a name nor a number of SvgBlendMode, Enum.Parse throws ArgumentException.
			// The string cast throws InvalidCastException if a non-string was stored.
			get { return (SvgBlendMode)System.Enum.Parse(typeof(SvgBlendMode), (string)Attributes[SvgStrings.Get(1448)]); }
			// ToString on an undefined enum value gives its number as text, and Enum.Parse still
			// accepts that text when reading it back.
			set { Attributes[SvgStrings.Get(1454)] = value.ToString(); }
		}

		public SvgEffectInput Input
		{
			// Input stores an SvgEffectInput object, which is cast back on read.
			get { return (SvgEffectInput)Attributes[SvgStrings.Get(1452)]; }
			set { Attributes[SvgStrings.Get(1435)] = value; }
		}
	}

	/// <summary>
	/// Gaussian blur effect element.
	/// </summary>
	internal class SvgGaussianBlur : SvgStyledElement
	{
		public SvgGaussianBlur()
		{
		}

		public SvgGaussianBlur(SvgNumber stdDeviation)
		{
			// Stores the deviation through the property, so this constructor is the same as
			// setting StdDeviation afterwards.
			StdDeviation = stdDeviation;
		}

		public override string ElementName
		{
			get { return SvgStrings.Get(1430); }
		}

		/// <summary>
		/// A single SvgNumber: this class has no separate properties for x and y deviation.
		/// </summary>
		public SvgNumber StdDeviation
		{
			get { return (SvgNumber)Attributes[SvgStrings.Get(1422)]; }
			set { Attributes[SvgStrings.Get(1409)] = value; }
		}
	}

	/// <summary>
	/// Morphology effect element.
	/// </summary>
	internal class SvgMorphology : SvgStyledElement
	{
		public SvgMorphology()
		{
		}

		public SvgMorphology(SvgNumber radius)
		{
			// Stores the radius through the property setter.
			Radius = radius;
		}

		public override string ElementName
		{
			get { return SvgStrings.Get(1528); }
		}

		public SvgNumber Radius
		{
			get { return (SvgNumber)Attributes[SvgStrings.Get(1521)]; }
			set { Attributes[SvgStrings.Get(1512)] = value; }
		}
	}

	/// <summary>
	/// Ellipse element.
	/// </summary>
	internal class SvgEllipse : SvgStyledElement
	{
		public SvgEllipse()
		{
		}

		/// <summary>
		/// Sets the centre first, then the two radii.
		/// </summary>
		public SvgEllipse(SvgLength cx, SvgLength cy, SvgLength rx, SvgLength ry)
		{
			Cx = cx;
			Cy = cy;
			Rx = rx;
			Ry = ry;
		}

		public override string ElementName
		{
			get { return SvgStrings.Get(1292); }
		}

		public SvgLength Rx
		{
			get { return (SvgLength)Attributes[SvgStrings.Get(1281)]; }
			set { Attributes[SvgStrings.Get(1403)] = value; }
		}

		public SvgLength Ry
		{
			get { return (SvgLength)Attributes[SvgStrings.Get(1386)]; }
			set { Attributes[SvgStrings.Get(1389)] = value; }
		}

		public SvgLength Cx
		{
			get { return (SvgLength)Attributes[SvgStrings.Get(1380)]; }
			set { Attributes[SvgStrings.Get(1370)] = value; }
		}

		public SvgLength Cy
		{
			get { return (SvgLength)Attributes[SvgStrings.Get(1368)]; }
			set { Attributes[SvgStrings.Get(1374)] = value; }
		}
	}

	/// <summary>
	/// Document root element.
	/// </summary>
	internal class SvgRoot : SvgElement
	{
		public SvgRoot()
		{
		}

		/// <summary>
		/// Sets width and height only, leaving the origin and viewBox unset.
		/// </summary>
		public SvgRoot(SvgLength width, SvgLength height)
		{
			Width = width;
			Height = height;
		}

		/// <summary>
		/// The three sized overloads build on each other: width and height, then the viewBox, then
		/// the origin X and Y as well.
		/// </summary>
		public SvgRoot(SvgLength width, SvgLength height, SvgNumberList viewBox)
		{
			Width = width;
			Height = height;
			ViewBox = viewBox;
		}

		public SvgRoot(SvgLength x, SvgLength y, SvgLength width, SvgLength height, SvgNumberList viewBox)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
			ViewBox = viewBox;
		}

		public override string ElementName
		{
			get { return SvgStrings.Get(1365); }
		}

		public SvgLength Width
		{
			get { return (SvgLength)Attributes[SvgStrings.Get(1703)]; }
			set { Attributes[SvgStrings.Get(1689)] = value; }
		}

		public SvgLength Height
		{
			get { return (SvgLength)Attributes[SvgStrings.Get(1683)]; }
			set { Attributes[SvgStrings.Get(1674)] = value; }
		}

		public SvgLength X
		{
			get { return (SvgLength)Attributes[SvgStrings.Get(1677)]; }
			set { Attributes[SvgStrings.Get(1667)] = value; }
		}

		public SvgLength Y
		{
			get { return (SvgLength)Attributes[SvgStrings.Get(1665)]; }
			set { Attributes[SvgStrings.Get(1671)] = value; }
		}

		public string PreserveAspectRatio
		{
			get { return (string)Attributes[SvgStrings.Get(1669)]; }
			set { Attributes[SvgStrings.Get(1789)] = value; }
		}

		public SvgNumberList ViewBox
		{
			get { return (SvgNumberList)Attributes[SvgStrings.Get(1781)]; }
			set { Attributes[SvgStrings.Get(1773)] = value; }
		}

		public string Version
		{
			// Version is a plain string, and nothing in this class gives it a default.
			get { return (string)Attributes[SvgStrings.Get(1765)]; }
			set { Attributes[SvgStrings.Get(1737)] = value; }
		}
	}

	/// <summary>
	/// Symbol element.
	/// </summary>
	internal class SvgSymbol : SvgElement
	{
		public SvgSymbol()
		{
		}

		public override string ElementName
		{
			// The symbol sets no attributes in its constructor; ViewBox and PreserveAspectRatio
			// are set only through their properties.
			get { return SvgStrings.Get(1507); }
		}

		public SvgNumberList ViewBox
		{
			get { return (SvgNumberList)Attributes[SvgStrings.Get(1498)]; }
			set { Attributes[SvgStrings.Get(1490)] = value; }
		}

		public string PreserveAspectRatio
		{
			get { return (string)Attributes[SvgStrings.Get(1482)]; }
			set { Attributes[SvgStrings.Get(1598)] = value; }
		}
	}

	/// <summary>
	/// Use (reference) element.
	/// </summary>
	internal class SvgUse : SvgStyledElement, ISvgLinkable
	{
		public SvgUse()
		{
		}

		public SvgUse(SvgLink link)
		{
			// Goes through the Link setter, which calls ApplyTo on the given link with this
			// element.
			Link = link;
		}

		public SvgUse(string href)
		{
			Href = href;
		}

		public SvgUse(SvgLength x, SvgLength y, SvgLink link)
		{
			// The link is applied before X and Y are set, the reverse of the argument order.
			Link = link;
			X = x;
			Y = y;
		}

		public SvgUse(SvgLength x, SvgLength y, string href)
		{
			// The Href overloads write the reference straight into Attributes instead of going
			// through SvgLink.
			Href = href;
			X = x;
			Y = y;
		}

		public override string ElementName
		{
			get { return SvgStrings.Get(1570); }
		}

		public SvgLength Width
		{
			get { return (SvgLength)Attributes[SvgStrings.Get(1574)]; }
			set { Attributes[SvgStrings.Get(1560)] = value; }
		}

		public SvgLength Height
		{
			get { return (SvgLength)Attributes[SvgStrings.Get(1554)]; }
			set { Attributes[SvgStrings.Get(1557)] = value; }
		}

		public SvgLength X
		{
			get { return (SvgLength)Attributes[SvgStrings.Get(1548)]; }
			set { Attributes[SvgStrings.Get(1538)] = value; }
		}

		public SvgLength Y
		{
			get { return (SvgLength)Attributes[SvgStrings.Get(1536)]; }
			set { Attributes[SvgStrings.Get(1542)] = value; }
		}

		public SvgLink Link
		{
			// Behaves like the anchor's Link: a new SvgLink on each read, and ApplyTo on each
			// write.
			get { return new SvgLink(this); }
			set { value.ApplyTo(this); }
		}

		public string Href
		{
			get { return (string)Attributes[SvgStrings.Get(1540)]; }
			set { Attributes[SvgStrings.Get(1651)] = value; }
		}
	}

	/// <summary>
	/// Image element.
	/// </summary>
	internal class SvgImage : SvgStyledElement, ISvgLinkable
	{
		public SvgImage()
		{
		}

		public SvgImage(SvgLink link)
		{
			Link = link;
		}

		/// <summary>
		/// Applies the link first, then sets the position, as in the matching SvgUse overload.
		/// </summary>
		public SvgImage(SvgLength x, SvgLength y, SvgLink link)
		{
			Link = link;
			X = x;
			Y = y;
		}

		public SvgImage(string href)
		{
			Href = href;
		}

		public SvgImage(SvgLength x, SvgLength y, string href)
		{
			Href = href;
			X = x;
			Y = y;
		}

		public override string ElementName
		{
			get { return SvgStrings.Get(1646); }
		}

		public SvgLength Width
		{
			get { return (SvgLength)Attributes[SvgStrings.Get(1634)]; }
			set { Attributes[SvgStrings.Get(1636)] = value; }
		}

		public SvgLength Height
		{
			get { return (SvgLength)Attributes[SvgStrings.Get(1630)]; }
			set { Attributes[SvgStrings.Get(1617)] = value; }
		}

		public SvgLength X
		{
			get { return (SvgLength)Attributes[SvgStrings.Get(1608)]; }
			set { Attributes[SvgStrings.Get(1614)] = value; }
		}

		public SvgLength Y
		{
			get { return (SvgLength)Attributes[SvgStrings.Get(1607)]; }
			set { Attributes[SvgStrings.Get(1800)] = value; }
		}

		public string PreserveAspectRatio
		{
			get { return (string)Attributes[SvgStrings.Get(1806)]; }
			set { Attributes[SvgStrings.Get(1900)] = value; }
		}

		public SvgLink Link
		{
			// Each read builds a fresh SvgLink around this image.
			get { return new SvgLink(this); }
			set { value.ApplyTo(this); }
		}

		public string Href
		{
			get { return (string)Attributes[SvgStrings.Get(1872)]; }
			set { Attributes[SvgStrings.Get(1871)] = value; }
		}
	}

	/// <summary>
	/// Image effect element.
	/// </summary>
	internal class SvgImageEffect : SvgStyledElement
	{
		public SvgImageEffect()
		{
		}

		public override string ElementName
		{
			get { return SvgStrings.Get(1978); }
		}

		public SvgLength Width
		{
			get { return (SvgLength)Attributes[SvgStrings.Get(1980)]; }
			set { Attributes[SvgStrings.Get(1974)] = value; }
		}

		public SvgLength Height
		{
			get { return (SvgLength)Attributes[SvgStrings.Get(1960)]; }
			set { Attributes[SvgStrings.Get(1955)] = value; }
		}

		public SvgLength X
		{
			get { return (SvgLength)Attributes[SvgStrings.Get(2115)]; }
			set { Attributes[SvgStrings.Get(2593)] = value; }
		}

		public SvgLength Y
		{
			get { return (SvgLength)Attributes[SvgStrings.Get(2599)]; }
			set { Attributes[SvgStrings.Get(2597)] = value; }
		}

		public string PreserveAspectRatio
		{
			get { return (string)Attributes[SvgStrings.Get(2587)]; }
			set { Attributes[SvgStrings.Get(2575)] = value; }
		}

		/// <summary>
		/// SvgImageEffect has Link and Href like the linkable classes, but it does not declare
		/// ISvgLinkable.
		/// </summary>
		public SvgLink Link
		{
			get { return new SvgLink(this); }
			set { value.ApplyTo(this); }
		}

		public string Href
		{
			get { return (string)Attributes[SvgStrings.Get(2675)]; }
			set { Attributes[SvgStrings.Get(2670)] = value; }
		}
	}

	/// <summary>
	/// Title element.
	/// </summary>
	internal class SvgTitle : SvgElement, ISvgTextContent
	{
		public SvgTitle()
		{
			// Adds an empty text node straight away, so from construction on Text finds an
			// SvgTextNode at Children[0] even before any text is given.
			SvgTextNode node = new SvgTextNode("");
			AddChild(node);
		}

		public SvgTitle(string text)
		{
			SvgTextNode node = new SvgTextNode(text);
			AddChild(node);
		}

		public override string ElementName
		{
			get { return SvgStrings.Get(1853); }
		}

		public string Text
		{
			// Text reads and writes the first child. The cast throws InvalidCastException if
			// something other than an SvgTextNode has been put first.
			get { return ((SvgTextNode)Children[0]).Text; }
			set { ((SvgTextNode)Children[0]).Text = value; }
		}
	}

	/// <summary>
	/// Description element.
	/// </summary>
	internal class SvgDescription : SvgElement, ISvgTextContent
	{
		public SvgDescription()
		{
			// Adds an empty text node, as the title does, so Text works from construction on.
			SvgTextNode node = new SvgTextNode("");
			AddChild(node);
		}

		public SvgDescription(string text)
		{
			SvgTextNode node = new SvgTextNode(text);
			AddChild(node);
		}

		public override string ElementName
		{
			get { return SvgStrings.Get(1847); }
		}

		public string Text
		{
			// Uses the same first-child rule as the title's Text.
			get { return ((SvgTextNode)Children[0]).Text; }
			set { ((SvgTextNode)Children[0]).Text = value; }
		}
	}

	/// <summary>
	/// Text element.
	/// </summary>
	internal class SvgText : SvgStyledElement, ISvgTextContent
	{
		/// <summary>
		/// Unlike the title, this constructor adds no text node, so Text can only be used once an
		/// SvgTextNode has been added at index 0.
		/// </summary>
		public SvgText()
		{
		}

		public SvgText(string text)
		{
			SvgTextNode node = new SvgTextNode(text);
			AddChild(node);
		}

		/// <summary>
		/// Stores the text as a child node, then converts the float coordinates to SvgLength
		/// through its explicit conversion. For example, x = 12.5f becomes the X attribute.
		/// </summary>
		public SvgText(string text, float x, float y)
		{
			SvgTextNode node = new SvgTextNode(text);
			AddChild(node);
			X = (SvgLength)x;
			Y = (SvgLength)y;
		}

		public override string ElementName
		{
			get { return SvgStrings.Get(1832); }
		}

		public SvgLength Dx
		{
			get { return (SvgLength)Attributes[SvgStrings.Get(1837)]; }
			set { Attributes[SvgStrings.Get(1824)] = value; }
		}

		public SvgLength Dy
		{
			get { return (SvgLength)Attributes[SvgStrings.Get(1831)]; }
			set { Attributes[SvgStrings.Get(1818)] = value; }
		}

		public SvgLength X
		{
			get { return (SvgLength)Attributes[SvgStrings.Get(1817)]; }
			set { Attributes[SvgStrings.Get(1823)] = value; }
		}

		public SvgLength Y
		{
			get { return (SvgLength)Attributes[SvgStrings.Get(1821)]; }
			set { Attributes[SvgStrings.Get(1811)] = value; }
		}

		public SvgNumberList Rotate
		{
			// Rotate stores an SvgNumberList object, and its length is not checked against the
			// number of characters.
			get { return (SvgNumberList)Attributes[SvgStrings.Get(1809)]; }
			set { Attributes[SvgStrings.Get(1946)] = value; }
		}

		public SvgLength TextLength
		{
			get { return (SvgLength)Attributes[SvgStrings.Get(1949)]; }
			set { Attributes[SvgStrings.Get(1928)] = value; }
		}

		public string LengthAdjust
		{
			get { return (string)Attributes[SvgStrings.Get(2010)]; }
			set { Attributes[SvgStrings.Get(2007)] = value; }
		}

		public string Text
		{
			// Needs an SvgTextNode at Children[0], which only the text-taking constructors
			// provide.
			get { return ((SvgTextNode)Children[0]).Text; }
			set { ((SvgTextNode)Children[0]).Text = value; }
		}
	}

	/// <summary>
	/// Text span element.
	/// </summary>
	internal class SvgTextSpan : SvgStyledElement, ISvgTextContent
	{
		/// <summary>
		/// Adds no text node, so Text fails its cast or index until a text child is added first.
		/// </summary>
		public SvgTextSpan()
		{
		}

		public SvgTextSpan(string text)
		{
			SvgTextNode node = new SvgTextNode(text);
			AddChild(node);
		}

		/// <summary>
		/// Same order as SvgText: add the text node, then convert and set X and Y.
		/// </summary>
		public SvgTextSpan(string text, float x, float y)
		{
			SvgTextNode node = new SvgTextNode(text);
			AddChild(node);
			X = (SvgLength)x;
			Y = (SvgLength)y;
		}

		public override string ElementName
		{
			get { return SvgStrings.Get(1984); }
		}

		public SvgLength Dx
		{
			get { return (SvgLength)Attributes[SvgStrings.Get(2097)]; }
			set { Attributes[SvgStrings.Get(2100)] = value; }
		}

		public SvgLength Dy
		{
			get { return (SvgLength)Attributes[SvgStrings.Get(2091)]; }
			set { Attributes[SvgStrings.Get(2094)] = value; }
		}

		public SvgLength X
		{
			get { return (SvgLength)Attributes[SvgStrings.Get(2093)]; }
			set { Attributes[SvgStrings.Get(2083)] = value; }
		}

		public SvgLength Y
		{
			get { return (SvgLength)Attributes[SvgStrings.Get(2081)]; }
			set { Attributes[SvgStrings.Get(2087)] = value; }
		}

		public SvgNumberList Rotate
		{
			get { return (SvgNumberList)Attributes[SvgStrings.Get(2085)]; }
			set { Attributes[SvgStrings.Get(2076)] = value; }
		}

		public SvgLength TextLength
		{
			get { return (SvgLength)Attributes[SvgStrings.Get(2071)]; }
			set { Attributes[SvgStrings.Get(2053)] = value; }
		}

		public string LengthAdjust
		{
			get { return (string)Attributes[SvgStrings.Get(2160)]; }
			set { Attributes[SvgStrings.Get(2157)] = value; }
		}

		public string Text
		{
			// Reads and writes the first child as an SvgTextNode, under the same rule as SvgText.
			get { return ((SvgTextNode)Children[0]).Text; }
			set { ((SvgTextNode)Children[0]).Text = value; }
		}
	}
}
