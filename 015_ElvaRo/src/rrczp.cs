/// <summary>
/// rrcyj subtype whose kquvz returns a per-instance name set at construction.
/// </summary>
class rrczp
  : rrcyj
{
    private string commandName;

    public rrczp()
    { commandName = rrdgx.krfxo(235); }

    public rrczp(string name)
    { commandName = name; }

    public override string kquvz { get { return commandName; } }
}
