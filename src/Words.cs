namespace GALVOTIX.App.Wpf.Encoding
{
    /// <summary>
    /// One row of the translation table Words.json: an Id and its text in each language.
    /// </summary>
    public class Words
    {
        public string Id { get; set; }
        public string English { get; set; }
        public string German { get; set; }
        public string Italian { get; set; }
        public string Russian { get; set; }
        public string French { get; set; }
        public string Spanish { get; set; }
        public string Japanese { get; set; }
        public string Chinese { get; set; }
    }
}
