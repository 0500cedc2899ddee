namespace ElvaRo.Licensing
{
    /// <summary>
    /// Carries a licence status (Data1) to the components that listen for licence changes.
    /// </summary>
    public class CustomDataEventArgs : System.EventArgs
    {
        public CustomDataEventArgs(int data1)
        {
            this.Data1 = data1;
        }

        public int Data1 { get; private set; }
    }
}
