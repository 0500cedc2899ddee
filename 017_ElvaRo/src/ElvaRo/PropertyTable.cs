/*
 * Exposes a table object's position, size, alignment, format and name as typed properties. Each
 * reads and writes entries of the inherited Attributes collection under keys fetched from
 * StringTable, while Text goes through the first child element.
 */
namespace ElvaRo
{
	internal class PropertyTable : LightningChartObject, ILightningChart
	{
		public PropertyTable()
		{
		}

		public PropertyTable(string name)
		{
			Name = name;
		}

		public PropertyTable(string name, float x, float y)
		{
			Name = name;
			// The floats reach X and Y through an explicit cast to Dimension and are stored by
			// those setters.
			X = (Dimension)x;
			Y = (Dimension)y;
		}

		public override string ObjectType => StringTable.Get(21164);

		public Dimension Left
		{
			get
			{
				return (Dimension)Attributes[StringTable.Get(21153)];
			}
			set
			{
				Attributes[StringTable.Get(21156)] = value;
			}
		}

		public Dimension Top
		{
			get
			{
				return (Dimension)Attributes[StringTable.Get(21159)];
			}
			set
			{
				Attributes[StringTable.Get(21178)] = value;
			}
		}

		public Dimension X
		{
			get
			{
				return (Dimension)Attributes[StringTable.Get(21181)];
			}
			set
			{
				Attributes[StringTable.Get(21183)] = value;
			}
		}

		public Dimension Y
		{
			get
			{
				return (Dimension)Attributes[StringTable.Get(21169)];
			}
			set
			{
				Attributes[StringTable.Get(21171)] = value;
			}
		}

		public CellAlignment Alignment
		{
			get
			{
				return (CellAlignment)Attributes[StringTable.Get(21173)];
			}
			set
			{
				Attributes[StringTable.Get(21132)] = value;
			}
		}

		public Dimension Width
		{
			get
			{
				return (Dimension)Attributes[StringTable.Get(21123)];
			}
			set
			{
				Attributes[StringTable.Get(21150)] = value;
			}
		}

		public string FormatString
		{
			get
			{
				return (string)Attributes[StringTable.Get(21225)];
			}
			set
			{
				Attributes[StringTable.Get(21222)] = value;
			}
		}

		public string Text
		{
			get
			{
				// Requires at least one child, and the first child must be a LightningChartText,
				// or the index or the cast throws.
				return ((LightningChartText)Children[0]).Text;
			}
			set
			{
				((LightningChartText)Children[0]).Text = value;
			}
		}

		public ObjectProperties Properties
		{
			get
			{
				// Each read returns a new ObjectProperties wrapping this table, and assigning one
				// back hands this table to its EndUpdate.
				return new ObjectProperties(this);
			}
			set
			{
				value.EndUpdate(this);
			}
		}

		public string Name
		{
			get
			{
				return (string)Attributes[StringTable.Get(21533)];
			}
			set
			{
				Attributes[StringTable.Get(21628)] = value;
			}
		}
	}
}
