using SharpDX;
using SharpDX.Direct3D11;

internal class gtaqj : gtanv
{
	internal gtaqb apfoh;

	internal bool apfoi = true;

	internal gtaqm apfki;

	/// <summary>
	/// Setting a new buffer disposes the previous one; assigning the same instance again keeps it.
	/// </summary>
	internal gtaqb jvakr
	{
		get
		{
			return apfoh;
		}
		set
		{
			if (apfoh != null && apfoh != value)
			{
				apfoh.Dispose();
			}
			apfoh = value;
		}
	}

	public gtaqj(gtaqm engine)
	{
		apfki = engine;
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && apfoh != null)
		{
			apfoh.Dispose();
		}
		apfoh = null;
		apfki = null;
		base.Dispose(disposing);
	}
}
