/// <summary>
/// rrcym node carrying one rrcyz value, kqwmj, which is stored in kqwvh and can be set by the
/// constructor.
/// </summary>
class rrczx
  : rrcym
{
    public rrczx()
    { }
    public rrczx(rrcyz options)
    { kqwmj = options; }
    public override string kquvz { get { return rrdgx.krfxo(2660); } }
    public rrcyz kqwmj { get { return (rrcyz)kqwvh[(object)rrdgx.krfxo(2683)]; } set { kqwvh[(object)rrdgx.krfxo(2676)] = (object)value; } }
}
