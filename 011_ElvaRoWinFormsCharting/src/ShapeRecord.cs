// ShapeRecordBase and ShapeRecord: a row of a shape file's dBASE table, declared in no part. Written
// from their callers in ShapeFileReader.cs: ReadDbf fills one ShapeRecord per row that is not
// deleted (column titles, type codes and raw cell bytes); the layer readers copy titles and cells
// into the point, polygon and polyline records, with the key column's text and the track column.
using System.Collections.Generic;

namespace ElvaRo.WinForms.Charting
{
	internal class ShapeRecordBase
	{
		/// <summary>Column titles, one per cell.</summary>
		internal List<string> ColumnIndexes = new List<string>();

		/// <summary>Raw cell bytes; an excluded value's cell is null.</summary>
		internal List<byte[]> ColumnContents = new List<byte[]>();
	}

	internal class ShapeRecord : ShapeRecordBase
	{
		/// <summary>Text of the key column.</summary>
		internal string ColumnContent;

		/// <summary>dBASE type code of each column.</summary>
		internal List<string> ColumnTypes = new List<string>();

		/// <summary>Index of the column that holds the track size.</summary>
		internal int TrackID;
	}
}
