/// <summary>
/// rrcyj subtype that hands its label to the base constructor.
/// </summary>
class rrczm
  : rrcyj
{
    public rrczm()
    { }

    public rrczm(string label)
      : base(label)
    { }

    public override string kquvz { get { return rrdgx.krfxo(74493); } }
}
