using System.Windows.Media;

/// <summary>
/// Width, colour and visibility of one line style, plus the LineCollectionData that holds it.
/// </summary>
internal interface ILineSettings
{
	void SetWidth(float width);

	float GetWidth();

	void SetColor(Color color, string name);

	bool IsVisible();

	ElvaRo.WPF.Charting.SeriesXY.LineCollectionData GetOwner();
}
