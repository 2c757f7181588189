using System.Collections.Generic;

namespace HighriseHREntity
{
    /// <summary>
    /// A batch of tracked locations from one employee's device.
    /// </summary>
    public class EmpLocations
    {
        public int EmpId { get; set; }
        public string Identification { get; set; }
        public List<TrackLocation> lstLocations { get; set; }
    }
}
