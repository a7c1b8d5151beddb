namespace GALVOTIX.App.Wpf.Encoding
{
    public class TranslatedDescription
    {
        /// <summary>
        /// The getter reads its own Id, so any access recurses until the stack overflows.
        /// </summary>
        public string Id => Encoding.ExtensionMethods.Translated(Id) + ":";
    }
}
