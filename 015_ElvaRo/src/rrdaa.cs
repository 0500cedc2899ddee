/// <summary>
/// rrcyj node with only an rrcza target and one string, both held in kqwvh and set only through the
/// properties.
/// </summary>
class rrdaa
  : rrcyj
{
    public rrdaa()
    { }
    public override string kquvz { get { return rrdgx.krfxo(5230); } }
    public rrcza kqxai { get { return (rrcza)kqwvh[(object)rrdgx.krfxo(5223)]; } set { kqwvh[(object)rrdgx.krfxo(5247)] = (object)value; } }
    public string kqxaj { get { return (string)kqwvh[(object)rrdgx.krfxo(5239)]; } set { kqwvh[(object)rrdgx.krfxo(5187)] = (object)value; } }
}
