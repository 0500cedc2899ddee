/// <summary>
/// rrcym node that pairs an rrcyu identifier with a brush registered in kqwtk and with an opacity
/// taken from the brush colour.
/// </summary>
class rrczs
  : rrcym
{
    public rrczs()
    { }
    public rrczs(rrcyu identifier, rrcyw brush)
    {
      kqwoo = identifier;
      kqwtk.kqwwh(rrdgx.krfxo(2138), brush);
      // Scales the alpha component to the 0–1 range: A = 255 gives 1, and A = 51 gives 0.2.
      kqtzg = (rrcyu)((float)brush.Color.A / 255f);
    }
    public override string kquvz { get { return rrdgx.krfxo(2095); } }
    public rrcyu kqtzg { get { return (rrcyu)kqwvh[(object)rrdgx.krfxo(2049)]; } set { kqwvh[(object)rrdgx.krfxo(2312)] = (object)value; } }
    public rrcyu kqwoo { get { return (rrcyu)kqwvh[(object)rrdgx.krfxo(2331)]; } set { kqwvh[(object)rrdgx.krfxo(2324)] = (object)value; } }
}
