/// <summary>
/// One read-write float Width for objects that have a width.
/// </summary>
internal interface IHasWidth
{
    float Width { get; set; }
}
