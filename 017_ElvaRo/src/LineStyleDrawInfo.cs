/// <summary>
/// Two primitive counts, one for line segments and one for joints, kept apart.
/// </summary>
[System.ComponentModel.Description("Line style draw data info.")]
internal struct LineStyleDrawInfo
{
    [System.ComponentModel.Description("Primitive count for line.")]
    public int LinePrimitiveCount;
    [System.ComponentModel.Description("Primitive count for joint.")]
    public int JointPrimitiveCount;
}
