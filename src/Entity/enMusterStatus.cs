namespace HighriseHREntity
{
    /// <summary>
    /// State of a muster application; sent to the procedures as its number.
    /// </summary>
    public enum enMusterStatus
    {
        Pending,
        Approved,
        Rejected
    }
}
