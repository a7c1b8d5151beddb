/*
 * Reads and writes lists and single objects as JSON files in the folder JsonConnection.Path, or
 * JsonConnection.UserPath when userpath is true, and appends timing lines to a log file. Lists are
 * stored under the element type's name and single objects under a caller-chosen name, and both
 * build the file name by plain string concatenation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Newtonsoft.Json;

namespace GALVOTIX.App.Wpf.Encoding
{
    public class JsonBackend
    {
        /// <summary>
        /// Time of the previous Prot call, shared by all callers and null until the first call.
        /// </summary>
        private static DateTime? _last = null;

        /// <summary>
        /// generic method to load database stored in a json file
        /// </summary>
        /// <typeparam name="T1">Type of table</typeparam>
        /// <param name="userpath">true = use path of User APPDATA path</param>
        /// <returns>generic list of type</returns>
        public List<T1> Load<T1>(bool userpath = false)
        {
            Thread.Sleep(10);
            var filepath = userpath ? JsonConnection.UserPath : JsonConnection.Path;
            if (string.IsNullOrEmpty(filepath))
                throw new Exception(@"Fehler Programmierung: Pfad der JSON-Datei nicht bekannt.");
            // The folder string needs its trailing separator, so Path "db\" with T1 Words gives
            // "db\Words.json".
            var fullname = filepath + typeof(T1).Name + ".json";

            // A missing file counts as an empty table, not an error.
            if (!File.Exists(fullname)) return new List<T1>();

            var inhalt = string.Empty;

            using (var sr = new StreamReader(fullname))
            {
                inhalt = sr.ReadToEnd();
            }

            return JsonConvert.DeserializeObject<List<T1>>(inhalt);
        }

        /// <summary>
        /// time protocol for json load
        /// </summary>
        /// <param name="number"></param>
        public static void Prot(int number)
        {
            var now = DateTime.Now;

            var text = string.Empty;

            // The first call logs the time of day with milliseconds, and later calls log the
            // milliseconds since the previous call.
            if (_last.HasValue)
            {
                var diff = now.Subtract(_last.Value);
                // Duration makes the gap positive even if the clock moved backwards.
                diff = diff.Duration();
                // The whole interval in milliseconds, so a gap of 1.25 s logs 1250.
                text = ((long) diff.TotalMilliseconds).ToString();
            }
            else
            {
                text = now.ToLongTimeString() + ":" + now.Millisecond;
            }

            File.AppendAllText(@"c:\prot\Protokoll.txt", number + " -- " + text + "\r\n");

            // Stored after writing, so the next call measures from this one.
            _last = now;
        }

        //method to save local generic list
        public void Save<T1>(List<T1> list, bool userpath = false)
        {
            var filepath = userpath ? JsonConnection.UserPath : JsonConnection.Path;
            if (string.IsNullOrEmpty(filepath))
                throw new Exception(@"Fehler Programmierung: Pfad der JSON-Datei nicht bekannt.");
            var fullname = filepath + typeof(T1).Name + ".json";
            var inhalt = JsonConvert.SerializeObject(list);
            // Overwrites the whole file, so the list must hold every row of the table.
            File.WriteAllText(fullname, inhalt);
        }

        //Object saving
        public void SaveObject(object obj, string objName, bool userpath = false)
        {
            var filepath = userpath ? JsonConnection.UserPath : JsonConnection.Path;
            var inhalt = JsonConvert.SerializeObject(obj);
            // Saved under objName, not the type name, so LoadObject must be given the same name.
            File.WriteAllText(filepath + objName + ".json", inhalt);
        }
        public bool CheckForObject(string objName, bool userpath = false)
        {
            var filepath = userpath ? JsonConnection.UserPath : JsonConnection.Path;
            return File.Exists(filepath + objName + ".json");
        }

        public T1 LoadObject<T1>(string objName, bool userpath = false)
        {
            var filepath = userpath ? JsonConnection.UserPath : JsonConnection.Path;
            // Unlike Load, a missing file makes File.ReadAllText throw, so CheckForObject can be
            // called first.
            var inhalt = File.ReadAllText(filepath + objName + ".json");
            return JsonConvert.DeserializeObject<T1>(inhalt);
        }

        public void DeleteObject(string objName, bool userpath = false)
        {
            var filepath = userpath ? JsonConnection.UserPath : JsonConnection.Path;
            var fullname = filepath + objName + ".json";
            // Deleting a file that does not exist does nothing.
            if (File.Exists(fullname))
                File.Delete(fullname);
        }
    }
}
