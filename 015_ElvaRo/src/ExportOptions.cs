/// <summary>
/// ExportLayoutOptions and ExportValueFormat hold export settings. The layout has row and column
/// lists of tawdw, a value format, header and unit flags, and a size. The value format has a title,
/// two separators taken from tawgm.rbqwg, a minimum value and a scale. Each constructor calls
/// Reset. Each Clone builds a new instance and copies field by field, adding rbikj() of every row
/// and column entry and cloning the value format.
/// </summary>
internal class ExportLayoutOptions
{
	public System.Collections.Generic.List<tawdw> Rows;
	public System.Collections.Generic.List<tawdw> Columns;
	public ExportValueFormat ValueFormat;
	public bool IncludeHeader;
	public bool IncludeUnits;
	public float Width;
	public float Height;
	/// <summary>
	/// Only the lists and the value format are replaced. IncludeHeader, IncludeUnits, Width and
	/// Height keep their values.
	/// </summary>
	public void Reset( )
	{
		Rows = new System.Collections.Generic.List<tawdw>( );
		Columns = new System.Collections.Generic.List<tawdw>( );
		ValueFormat = new ExportValueFormat( );
	}
	public ExportLayoutOptions( )
	{
		Reset( );
	}
	internal ExportLayoutOptions Clone( )
	{
		// The new instance already has empty lists from its constructor's Reset, so Add can be
		// called at once.
		ExportLayoutOptions res = new ExportLayoutOptions( );
		foreach( tawdw a in Rows )
		{
			res.Rows.Add( a.rbikj( ) );
		}
		foreach( tawdw a in Columns )
		{
			res.Columns.Add( a.rbikj( ) );
		}
		res.ValueFormat = ValueFormat.Clone( );
		res.IncludeHeader = IncludeHeader;
		res.IncludeUnits = IncludeUnits;
		res.Width = Width;
		res.Height = Height;
		return res;
	}
}
internal class ExportValueFormat
{
	public string Title = "";
	public string Separator = tawgm.rbqwg( 18037 );
	public string DecimalSeparator = tawgm.rbqwg( 18033 );
	public double MinValue = double.MinValue;
	public double Scale;
	/// <summary>
	/// Scale has no initializer, so it stays 0 until Reset sets it to 1. Title and both separators
	/// are left as they are.
	/// </summary>
	public void Reset( )
	{
		MinValue = double.MinValue;
		Scale = 1.0D;
	}
	public ExportValueFormat( )
	{
		Reset( );
	}
	internal ExportValueFormat Clone( )
	{
		return new ExportValueFormat { Title = this.Title, MinValue = this.MinValue, Separator = this.Separator, DecimalSeparator = this.DecimalSeparator, Scale = this.Scale };
	}
}
