/// <summary>
/// Pairs a jjkpp Size with a string SizeName, both read-write.
/// </summary>
internal interface ISizableShape
{
    jjkpp Size { get; set; }
    string SizeName { get; set; }
}
