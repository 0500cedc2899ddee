// tasrn: one draw item of a 3D bar series (a bar, its value label or its title), declared in no
// part; 018's scrambled name, kept because BarSeries3D names it so in the global namespace.
// Written from its callers in BarSeries3D.cs: made for the series with its kind and bar index; it
// holds the bar's bounding box for pick-ray hit tests, the engine draw data, the scaling and
// translation matrices, the title it shows, the value text and whether that text has a shadow.
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Series3D;
using ElvaRo.WinForms.Charting.Titles;

internal class tasrn
{
	/// <summary>The series that owns the item.</summary>
	internal BarSeries3D anbcs;

	/// <summary>Value text of a Value item.</summary>
	internal string anbct;

	/// <summary>Title shown by a Title item.</summary>
	internal SeriesTitle3DBar anbcu;

	/// <summary>Translation matrix of the item.</summary>
	internal SharpDX.Matrix anbcv = SharpDX.Matrix.Identity;

	/// <summary>Scaling matrix of the item.</summary>
	internal SharpDX.Matrix anbcw = SharpDX.Matrix.Identity;

	/// <summary>Bounding box that the pick ray is tested against.</summary>
	internal SharpDX.BoundingBox anbcx;

	/// <summary>True when the value text is drawn with a shadow.</summary>
	internal bool anbcy;

	/// <summary>Index of the bar value; -1 for items of no bar.</summary>
	internal int anbcz = -1;

	/// <summary>Kind of the item.</summary>
	internal BarDrawItemType3D anbda;

	/// <summary>The engine's draw data of the item.</summary>
	internal ElvaRo.RenderingEngine.DrawData naupl;

	internal tasrn(BarSeries3D owner, BarDrawItemType3D type)
		: this(owner, type, -1)
	{
	}

	internal tasrn(BarSeries3D owner, BarDrawItemType3D type, int index)
	{
		anbcs = owner;
		anbda = type;
		anbcz = index;
	}
}
