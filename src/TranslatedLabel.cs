using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Markup;
using Newtonsoft.Json;

namespace GALVOTIX.App.Wpf.Encoding
{
    /// <summary>
    /// It's a MarkupExtension that translates strings by reading the words sheet, and choosing the last selected language.
    /// String is 'parsed' from key value -> Id passed
    /// Words are read from json file in database direcoty
    /// </summary>
    public class TranslatedLabel : MarkupExtension
    {
        /// <summary>
        /// translated result
        /// </summary>
        protected string Result;
        private string _id;
        public string Id
        {
            get
            {
                return _id;
            }
            set
            {
                // Inside the designer process the word file is read directly, because the runtime
                // path and Statics are not set up there.
                if (IsInDesigner)
                {
                    GetDesignText(value);
                }
                else
                {
                    // Translation happens when Id is set, so a later language change does not
                    // update a label that already exists.
                    Result = value.Translated();
                }
                // _id is set after translation, so a DesignLanguage set before Id calls
                // GetDesignText with a null Id.
                _id = value;
            }
        }

        /// <summary>
        /// True inside the designer process, where the runtime path and Statics are not set up.
        /// </summary>
        private static bool IsInDesigner => System.Diagnostics.Process.GetCurrentProcess().ProcessName.ToLower() == @"xdesproc";

        private string _designLanguage;

        /// <summary>
        /// for the translation during design in visual studio, DON'T WORK IN RELEASE
        /// </summary>
        public string DesignLanguage
        {
            private get { return _designLanguage; }
            set
            {
                _designLanguage = value;
                // Inside the designer process, setting the design language translates the current
                // Id again; the running application keeps its runtime translation.
                if (IsInDesigner)
                {
                    GetDesignText(Id);
                }
            }
        }

        /// <summary>
        /// Main constructor
        /// </summary>
        public TranslatedLabel() { }
        /// <summary>
        /// constructor if needed
        /// </summary>
        /// <param name="id">Id String of the Word to be translated</param>
        public TranslatedLabel(string id)
        {
            Id = id;
        }
        /// <summary>
        /// Provides the translation for XAML
        /// </summary>
        /// <param name="serviceProvider"></param>
        /// <returns></returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // The text was fixed when Id was set; this returns null if Id was never set.
            return Result;
        }

        private void GetDesignText(string value)
        {
            var words = JsonConvert.DeserializeObject<List<Words>>(File.ReadAllText(Path.Combine(Statics.ApplicationPath, "Words.json")));

            if (words.Any(w => w.Id == value))
            {
                var word = words.First(w => w.Id == value);

                // At design time only English is picked; any other value gives German.
                switch (DesignLanguage)
                {
                    case "English":
                        Result = word.English;
                        break;

                    default:
                        Result = word.German;
                        break;
                }
            }
            else
            {
                // Unknown Ids show as they are, without the "ND: " prefix used at runtime.
                Result = value;
            }
        }
    }
}
