namespace GALVOTIX.App.Wpf.Encoding
{
    /// <summary>
    /// Settings are kept between sessions; the window saves them when it closes.
    /// </summary>
    public class Settings
    {
        /// <summary>
        /// Mehrsprachigkeit fuer die Applikationen
        /// </summary>
        public string LastLanguage { get; set; }
        public string LastFolderPath { get; set; }
        public string LastFileExtensionEncrypt { get; set; }
        public string LastFileExtensionDecrypt { get; set; }
        public string LogPath { get; set; }

        /// <summary>
        /// TargetPath -> for saving without asking for filepath. For batch operations.
        /// </summary>
        public string TargetPath { get; set; }

        /// <summary>
        /// UseTargetPath -> bool to use TargetPath or not
        /// </summary>
        public bool UseTargetPath { get; set; }
    }
}
