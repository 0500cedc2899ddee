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

    public const string DATAVIEWEROPTION = "-dataviewoption=";
    public const string GaugeMode = "-gaugemode";
    public const string JOB_START = "-jobstart=";
    public const string JOB_END = "-jobend=";
    public const string TITLE = "-title=";

    public const string BHC = "BHC";
    public const string CHARTVIEW = "ChartView";
    public const string DIGITALVIEW = "DigitalView";
    public const string DATATABLEVIEW = "DataTableView";

    /// <summary>Day 0 of the day counts that record times are given in.</summary>
    public static readonly System.DateTime refDateTime = new System.DateTime(1900, 1, 1);

    public const string NP_CLOSEWINDOW = "CloseWindow";
    public const string NP_FORCE_CLOSEWINDOW = "ForceCloseWindow";
    public const string NP_JOBIDENTIFIER = "JobIdentifier:";
    public const string NP_BHC_LOADED = "BHCLoaded:";
    public const string NP_BHC_TABLE_CREATED = "BHCTableCreated";
    public const string NP_CHARTVIEW_LOADED = "ChartViewLoaded:";
    public const string NP_DIGITALVIEW_LOADED = "DigitalViewLoaded:";
    public const string NP_DATATABLEVIEW_LOADED = "DataTableViewLoaded:";
    public const string NP_IDANDJOBNAME = "IdAndJobName:";
    public const string NP_TRANSLATION_CHANGED = "TranslationChanged:";
    public const string NP_RELOAD = "Reload";
  }
}
