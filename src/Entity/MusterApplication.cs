namespace HighriseHREntity
{
    /// <summary>
    /// An attendance-correction (muster) application: the day, the sign-in or sign-out time to
    /// correct, and the manager it is submitted to.
    /// </summary>
    public class MusterApplication
    {
        public int EmpId { get; set; }
        public System.DateTime date { get; set; }
        public int ReasonId { get; set; }
        public string ReasonRemarkDesc { get; set; }
        public string time { get; set; }
        public string ApplicationFor { get; set; }
        public int ManagerId { get; set; }
    }
}
