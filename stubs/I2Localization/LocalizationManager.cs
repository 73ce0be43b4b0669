// Stand-in for the I2 Localization package's LocalizationManager: the current language and the
// list of languages, read from the game's language data (the TextAsset "I2Languages" in
// Resources, one language a line).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        public static string CurrentLanguage { get; set; }

        public static List<string> GetAllLanguages(bool skipDisabled = true)
        {
            var data = Resources.Load<TextAsset>("I2Languages");
            if (data == null)
            {
                return new List<string>();
            }

            return data.text.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).ToList();
        }
    }
}
