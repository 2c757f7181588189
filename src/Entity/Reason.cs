namespace HighriseHREntity
{
    /// <summary>
    /// A muster or leave reason type: its id and description.
    /// </summary>
    public class Reason
    {
        public int ResonID { get; set; }
        public string ResonDescription { get; set; }
    }
}
