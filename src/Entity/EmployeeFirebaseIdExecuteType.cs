namespace HighriseHREntity
{
    /// <summary>
    /// How a comma list of ids is read: as employee ids (from ActionOnMuster) or as leave
    /// application ids (from ActionOnLeave). Sent to the procedure as the member's name.
    /// </summary>
    public enum EmployeeFirebaseIdExecuteType
    {
        EmployeeIds,
        LeaveApplicationIds
    }
}
