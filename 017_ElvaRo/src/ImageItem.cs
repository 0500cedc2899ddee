/// <summary>
/// Wraps a System.Drawing image as a drawing item and keeps the given reference.
/// </summary>
internal class ImageItem : DrawingItem
{
	public ImageItem(global::System.Drawing.Image image)
	{
		this.image = image;
	}

	internal global::System.Drawing.Image image;
}
