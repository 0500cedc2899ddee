namespace UHPC_Plot.Model
{
    /// <summary>
    /// How a group's cycle summary curves are combined: a centre trace with an envelope for
    /// every cycle, or a box and whisker of one cycle.
    /// </summary>
    public enum GroupStatisticsAnalysisType
    {
        TRENDLINES,
        BOX_AND_WHISKER
    }

    /// <summary>
    /// The centre trace drawn through a group's curves.
    /// </summary>
    public enum GroupStatisticsTrace
    {
        MEAN,
        MEDIAN
    }

    /// <summary>
    /// The band drawn around the centre trace.
    /// </summary>
    public enum GroupStatisticsEnvelope
    {
        ONE_STD_DEV,
        TWO_STD_DEV,
        MIN_MAX
    }
}
