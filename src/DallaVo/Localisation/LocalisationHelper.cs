using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace DallaVo.Localisation
{
    /// <summary>
    /// Texts by key, read from Localisation.json in the resources folder (a flat JSON object of key to text).
    /// </summary>
    public static class LocalisationHelper
    {
        private const string TextsFileName = "Localisation.json";

        private static Dictionary<string, string> texts;
        private static string textsPath;

        /// <summary>
        /// Key of an identifier within a category: "category.identifier".
        /// </summary>
        public static string FormatLocalisationKey(string category, string identifier)
        {
            return category + "." + identifier;
        }

        /// <summary>
        /// The text for the key; an unknown key (or a missing texts file) gives the key itself.
        /// </summary>
        public static string GetText(string key)
        {
            if (key != null && Texts.TryGetValue(key, out var text))
            {
                return text;
            }

            return key;
        }

        private static Dictionary<string, string> Texts
        {
            get
            {
                // Read again when the resources folder changes.
                var path = Path.Combine(EngineHost.ResourcesFolder, TextsFileName);
                if (texts == null || path != textsPath)
                {
                    texts = new Dictionary<string, string>();
                    textsPath = path;
                    if (File.Exists(path))
                    {
                        foreach (var property in JObject.Parse(File.ReadAllText(path)).Properties())
                        {
                            texts[property.Name] = property.Value.ToString();
                        }
                    }
                }

                return texts;
            }
        }
    }
}
