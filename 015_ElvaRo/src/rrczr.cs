/// <summary>
/// rrcym node with five rrcyu values, two strings and an rrcyq stored in kqwvh. It has only a
/// parameterless constructor, so every value must be assigned through its property.
/// </summary>
class rrczr
  : rrcym
{
    public rrczr()
    { }
    public override string kquvz { get { return rrdgx.krfxo(391); } }
    /// <summary>
    /// Each getter casts whatever kqwvh returns for its key, so a value of another type stored
    /// there fails the cast.
    /// </summary>
    public rrcyu kqwzq { get { return (rrcyu)kqwvh[(object)rrdgx.krfxo(355)]; } set { kqwvh[(object)rrdgx.krfxo(748)] = (object)value; } }
    public rrcyu kqwzr { get { return (rrcyu)kqwvh[(object)rrdgx.krfxo(745)]; } set { kqwvh[(object)rrdgx.krfxo(740)] = (object)value; } }
    public rrcyu kqxaf { get { return (rrcyu)kqwvh[(object)rrdgx.krfxo(729)]; } set { kqwvh[(object)rrdgx.krfxo(727)] = (object)value; } }
    public rrcyu kqxag { get { return (rrcyu)kqwvh[(object)rrdgx.krfxo(725)]; } set { kqwvh[(object)rrdgx.krfxo(691)] = (object)value; } }
    public rrcyu kqxah { get { return (rrcyu)kqwvh[(object)rrdgx.krfxo(2242)]; } set { kqwvh[(object)rrdgx.krfxo(2231)] = (object)value; } }
    public string kqxac { get { return (string)kqwvh[(object)rrdgx.krfxo(2228)]; } set { kqwvh[(object)rrdgx.krfxo(2182)] = (object)value; } }
    public rrcyq kqxad { get { return (rrcyq)kqwvh[(object)rrdgx.krfxo(2200)]; } set { kqwvh[(object)rrdgx.krfxo(2150)] = (object)value; } }
    public string kqxae { get { return (string)kqwvh[(object)rrdgx.krfxo(2164)]; } set { kqwvh[(object)rrdgx.krfxo(2119)] = (object)value; } }
}
