namespace HighriseHREntity
{
    /// <summary>
    /// Which muster applications to list: the employee's own, or those submitted to the employee.
    /// </summary>
    public enum enMusterDisplayMode
    {
        MyApplications,
        ForApproval
    }
}
