// Written from its callers (CustomMessageOptions.cs): declared nowhere in any part; only what they use.
internal enum jjktj
{
    mtumb,
    mtumc,
    mtunf
}
