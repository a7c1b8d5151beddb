/*
 * Translates a word Id into the text of the current Statics.Language by looking it up in
 * Statics.Words, falling back to English and then German when the chosen language's text is empty.
 */
using System.Linq;

namespace GALVOTIX.App.Wpf.Encoding
{
    public static class ExtensionMethods
    {
        public static string Translated(this string s)
        {
            var words = Statics.Words.Where(w => w.Id == s);
            // An Id with no entry comes back marked, so "Save" gives "ND: Save".
            if (!words.Any()) return "ND: " + s;

            string text;
            switch (Statics.Language)
            {
                case "English":
                    text = words.First().English;
                    break;

                case "German":
                    text = words.First().German;
                    break;

                case "Italian":
                    text = words.First().Italian;
                    break;

                case "Russian":
                    text = words.First().Russian;
                    break;

                case "French":
                    text = words.First().French;
                    break;

                case "Spanish":
                    text = words.First().Spanish;
                    break;

                case "Japanese":
                    text = words.First().Japanese;
                    break;

                case "Chinese":
                    text = words.First().Chinese;
                    break;

                // A language name not listed here returns the Id itself.
                default:
                    text = words.First().Id;
                    break;
            }
            if (!string.IsNullOrEmpty(text)) return text;

            // An empty chosen text, such as French "" with English "Save", falls back to "Save";
            // German is used only if English is empty too.
            var result = words.First().English;
            
            if (string.IsNullOrEmpty(result)) result = words.First().German;
            
            return result;
        }
    }
}
