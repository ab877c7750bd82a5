namespace RetroUIStart.Models
{
    /// <summary>
    /// A .library-ms file of the user's Libraries folder.
    /// </summary>
    public class LibraryFolder
    {
        public string Name { get; set; }
        public string Path { get; set; }
        public bool IsPinned { get; set; }
    }
}
