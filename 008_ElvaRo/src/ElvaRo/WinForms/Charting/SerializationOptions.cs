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
