using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace GALVOTIX.App.Wpf.Encoding
{
    /// <summary>
    /// Holds process-wide state: a JsonBackend created on first use, the word table loaded on first
    /// read, and the current language, which reads as "English" until set.
    /// </summary>
    public static class Statics
    {
        private static List<Words> _words;
        private static JsonBackend _backend;
        private static string _language;

        public static JsonBackend Backend
        {
            get { return _backend ?? (_backend = new JsonBackend()); }
            set { _backend = value; }
        }

        public static List<Words> Words
        {
            get
            {
                // Loaded once through JsonConnection.Path, which must be set before the first read
                // or Load throws; assigning null forces a reload on the next read.
                return _words ?? (_words = Backend.Load<Words>());
            }
            set { _words = value; }
        }

        public static string Language
        {
            get { return _language ?? (_language = "English"); }
            set
            {
                _language = value;
            }
        }

        public static string ApplicationPath = AppDomain.CurrentDomain.BaseDirectory;

    }
}
