namespace GALVOTIX.App.Wpf.Encoding
{
    /// <summary>
    /// Both paths must be set before the first JsonBackend call that uses them.
    /// </summary>
    public static class JsonConnection
    {
        /// <summary>
        /// physical path of the json files to be loaded
        /// </summary>
        public static string Path { get; set; }
        public static string UserPath { get; set; }
    }
}
