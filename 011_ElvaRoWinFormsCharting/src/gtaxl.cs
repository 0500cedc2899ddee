internal struct gtaxl
{
    internal double qckdw;
    internal double qckdx;
}
