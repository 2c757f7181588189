namespace HighriseHREntity
{
    /// <summary>
    /// Which leave applications to list: the employee's own, or those submitted to the employee.
    /// </summary>
    public enum enLeaveDisplayMode
    {
        MyApplications,
        ForApproval
    }
}
