/*
 * Elements implementing this expose a settable text string.
 */
namespace ElvaRo.SvgNet
{
    internal interface IElementWithText
    {
        string Text { get; set; }
    }
}
