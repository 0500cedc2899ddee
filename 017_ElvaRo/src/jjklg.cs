/// <summary>
/// Holds one jjkla for an owner jjklj; assigning mtqxs disposes the previously held jjkla before
/// storing the new one, and Dispose disposes whichever one is held.
/// </summary>
internal class jjklg : jjksk
{
	internal jjkla mtrck;

	internal jjklj mtqai;

	internal jjkla mtqxs
	{
		get
		{
			return this.mtrck;
		}
		set
		{
			if (this.mtrck != null)
			{
				this.mtrck.Dispose();
			}
			this.mtrck = value;
		}
	}

	internal bool mtrcl = true;

	public jjklg(jjklj owner)
	{
		this.mtqai = owner;
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && this.mtrck != null)
		{
			this.mtrck.Dispose();
		}
		this.mtrck = null;
		this.mtqai = null;
		base.Dispose(disposing);
	}
}
