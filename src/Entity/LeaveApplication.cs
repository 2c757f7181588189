namespace HighriseHREntity
{
    /// <summary>
    /// A leave application of one leave type over a range of days, submitted to a manager.
    /// </summary>
    public class LeaveApplication
    {
        public int EmpId { get; set; }
        public int LeaveTypeId { get; set; }
        public System.DateTime Fromdate { get; set; }
        public System.DateTime Todate { get; set; }
        public string ReasonRemarkDesc { get; set; }
        public int ManagerId { get; set; }
    }
}
