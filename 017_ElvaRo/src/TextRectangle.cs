/// <summary>
/// Pairs a text string with a RectangleRD, both stored as given.
/// </summary>
internal class TextRectangle {
    internal string Text;
    internal ElvaRo.RenderingDefinitions.RectangleRD Rectangle;
    internal TextRectangle(string text, ElvaRo.RenderingDefinitions.RectangleRD rectangle) {
        Text = text;
        Rectangle = rectangle;
    }
}
