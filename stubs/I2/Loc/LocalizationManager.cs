// Stand-in for I2.Loc.LocalizationManager: English translations from I2Languages.csv, the terms file
// copied next to the game assembly (AppContext.BaseDirectory); null for a missing term.
using System;
using System.IO;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        private const string TermsFileName = "I2Languages.csv";

        private static LanguageSourceData _source;

        private static LanguageSourceData Source
        {
            get
            {
                if (_source == null)
                {
                    var path = Path.Combine(AppContext.BaseDirectory, TermsFileName);
                    if (File.Exists(path))
                        _source = LanguageSourceData.FromCsv(File.ReadAllText(path));
                    else
                    {
                        Debug.LogWarning("I2 Localization: terms file not found: " + path);
                        _source = LanguageSourceData.FromCsv(string.Empty);
                    }
                }
                return _source;
            }
        }

        public static string GetTranslation(string Term) => Source.GetTranslation(Term);
    }
}
