namespace ElvaRo.Licensing
{
    /// <summary>
    /// The platform part of a product code.
    /// </summary>
    public enum Platform
    {
        None,
        WPF,
        Winforms,
        UWP,
        Special
    }
}
