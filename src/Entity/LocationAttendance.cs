namespace HighriseHREntity
{
    /// <summary>
    /// A place where attendance can be marked.
    /// </summary>
    public class LocationAttendance
    {
        public int Location_Id { get; set; }
        public string Description { get; set; }
        public string Remark { get; set; }
        public string Address { get; set; }
        public double Longitude { get; set; }
        public double Latitude { get; set; }
        public int Status { get; set; }
    }
}
