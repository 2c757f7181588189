namespace HighriseHREntity
{
    /// <summary>
    /// A manager's decision on one leave application; IsSuccess is set once it is stored.
    /// </summary>
    public class LeaveDetailsForAction
    {
        public int ApplicationId { get; set; }
        public int ApproveBy { get; set; }
        public enMusterStatus Status { get; set; }
        public string Remark { get; set; }
        public bool IsSuccess { get; set; }
    }
}
