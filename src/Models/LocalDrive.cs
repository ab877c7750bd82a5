namespace RetroUIStart.Models
{
    /// <summary>
    /// A ready drive, or the Computer entry (DriveTypeID 5).
    /// </summary>
    public class LocalDrive
    {
        public string Name { get; set; }
        public string Path { get; set; }
        public string DriveType { get; set; }
        public int DriveTypeID { get; set; }
    }
}
