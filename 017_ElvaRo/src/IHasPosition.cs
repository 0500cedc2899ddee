/// <summary>
/// One read-write 3D position for objects that can be placed.
/// </summary>
internal interface IHasPosition
{
    SharpDX.Vector3 Position { get; set; }
}
