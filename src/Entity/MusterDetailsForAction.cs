namespace HighriseHREntity
{
    /// <summary>
    /// A manager's decision on one muster application; IsSuccess is set once it is stored.
    /// </summary>
    public class MusterDetailsForAction
    {
        public int ApplicationId { get; set; }
        public int EmpId { get; set; }
        public int ApproveBy { get; set; }
        public enMusterStatus Status { get; set; }
        public System.DateTime ApplicationForDate { get; set; }
        public string Remark { get; set; }
        public bool IsSuccess { get; set; }
    }
}
