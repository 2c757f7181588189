namespace HighriseHREntity
{
    /// <summary>
    /// An employee as reporting manager or push-notification target.
    /// </summary>
    public class Employee
    {
        public int EmpId { get; set; }
        public string EmpName { get; set; }
        public string FireBaseId { get; set; }
    }
}
