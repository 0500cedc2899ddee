/// <summary>
/// Exception with no data of its own; Message is always the string stkic.xhmxz(25501) returns.
/// </summary>
internal class LicenseValidationException : System.Exception
{
    public LicenseValidationException()
    {
    }

    public override string Message
	{
	      get
		  {
		        return stkic.xhmxz(25501);
		  }
	}
}
