namespace HighriseHREntity
{
    /// <summary>
    /// One tracked point of an EmpLocations batch.
    /// </summary>
    public class TrackLocation
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public System.DateTime TrackDateTime { get; set; }
        public string Remark { get; set; }
    }
}
