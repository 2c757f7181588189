namespace HighriseHREntity
{
    /// <summary>
    /// State of a leave application, numbered as enMusterStatus.
    /// </summary>
    public enum enLeaveStatus
    {
        Pending,
        Approved,
        Rejected
    }
}
