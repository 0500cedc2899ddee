// Stand-in for dmslib (outside DMS code, not in the repo): the command-line switches, view modes and
// named-pipe messages that DMS and its programs share.
namespace dmslib
{
  public static class Constants
  {
    public const string DMSCONFIG = "-dmsconfig=";
    public const string PRIMARYSERVER = "-primaryserver=";
    public const string SECONDARYSERVER = "-secondaryserver=";
    public const string DESTINATION_PICTUREFILE = "-destinationpicturefile=";
    public const string DESTINATION_SETTINGSFILE = "-destinationsettingsfile=";
    public const string CURRENTSETTINGS = "-currentsettings=";
    public const string CONNECTEDSERVER = "-connectedserver=";
    public const string SELECTEDJOB = "-selectedjob=";
    public const string VIEWMODE = "-viewmode=";
    public const string LIMITEDACCESS = "-limitedaccess";
    public const string LOCKCREATINGDATA = "-lockcreatingdata";
    public const string AP_QUICK_JOBREPORT = "-quickjobreport";

    public const string BHC = "BHC";

    public const string NP_CLOSEWINDOW = "CloseWindow";
    public const string NP_FORCE_CLOSEWINDOW = "ForceCloseWindow";
    public const string NP_JOBIDENTIFIER = "JobIdentifier:";
    public const string NP_BHC_LOADED = "BHCLoaded:";
    public const string NP_BHC_TABLE_CREATED = "BHCTableCreated";
  }
}
