namespace GALVOTIX.App.Wpf.Encoding
{
    public class TranslatedDescription
    {
        private string _id;

        /// <summary>
        /// Set to a word's Id; reads back its translation followed by a colon.
        /// </summary>
        public string Id
        {
            get => _id.Translated() + ":";
            set => _id = value;
        }
    }
}
