// Written from its callers (RoundAxisTitle.cs, RoundSeriesTitle.cs, SeriesTitle.cs, SeriesTitle3D.cs, SeriesTitle3DBar.cs, SeriesTitle3DBase.cs): declared nowhere in any part; only what they use.
namespace ElvaRo.WinForms.Charting
{
    internal enum SerializationOptions
    {
        SERIALIZATIONMODEV1,
        SERIALIZATIONMODEV2,
        SERIALIZATIONMODEV5,
        SERIALIZATIONMODEV6
    }
}
