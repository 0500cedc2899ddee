/// <summary>
/// rrcyj subtype that hands its label to the base constructor.
/// </summary>
class rrczl
  : rrcyj
{
    public rrczl()
    { }
    public rrczl(string label)
      : base(label)
    { }
    public override string kquvz { get { return rrdgx.krfxo(74470); } }
}
