// Part of the server stand-in (stubs/Server): the app languages and strings, read once from
// localization.json beside the server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Server.Wire;

namespace Server
{
    internal sealed class LocalizationData
    {
        const string FileName = "localization.json";

        sealed class LanguageEntry
        {
            public int Id { get; set; }
            public string LocalizedName { get; set; }
            public Dictionary<int, string> Strings { get; set; }
        }

        sealed class IdRange
        {
            public int From { get; set; }
            public int To { get; set; }
        }

        sealed class FileShape
        {
            public List<LanguageEntry> Languages { get; set; }
            /// <summary>Ids without a string of their own answer "[id]" in every language.</summary>
            public IdRange PlaceholderIds { get; set; }
        }

        readonly FileShape data;

        LocalizationData(FileShape data) { this.data = data; }

        public static LocalizationData LoadBesideServer()
        {
            string[] places =
            {
                Path.Combine(Path.GetDirectoryName(typeof(LocalizationData).Assembly.Location) ?? "", FileName),
                Path.Combine(AppContext.BaseDirectory, FileName)
            };
            foreach (string path in places)
            {
                if (!File.Exists(path)) continue;
                var shape = JsonConvert.DeserializeObject<FileShape>(File.ReadAllText(path));
                if (shape != null) return new LocalizationData(shape);
            }
            Console.Error.WriteLine("Server stand-in: " + FileName + " not found; no languages served.");
            return new LocalizationData(new FileShape());
        }

        public List<LanguageModel> Languages() =>
            (data.Languages ?? new List<LanguageEntry>())
                .Select(l => new LanguageModel { Id = l.Id, LocalizedName = l.LocalizedName }).ToList();

        /// <summary>Null when the language is not served.</summary>
        public LocalizedAppStringsModel Strings(int languageId)
        {
            LanguageEntry language = data.Languages?.FirstOrDefault(l => l.Id == languageId);
            if (language == null) return null;
            var strings = new SortedDictionary<int, string>();
            if (data.PlaceholderIds != null)
                for (int id = Math.Max(1, data.PlaceholderIds.From); id <= Math.Min(data.PlaceholderIds.To, 100000); id++)
                    strings[id] = "[" + id + "]";
            if (language.Strings != null)
                foreach (var pair in language.Strings) strings[pair.Key] = pair.Value;
            return new LocalizedAppStringsModel
            {
                Strings = strings.Select(p => new LocalizedAppStringModel { Id = p.Key, String = p.Value }).ToList()
            };
        }
    }
}
