/*
 * Maps a language description to a vendor technical page URL, falling back to the US English page
 * when the input is blank or no code matches.
 */
using System;

namespace Connect.Utils
{
    /// <summary>
    /// The static class that offers CDI technical demension URLs.
    /// </summary>
    public static class TechnicalUrls
    {
        /// <summary>
        /// This is the fallback page, returned for blank input and for any code that matches no
        /// case.
        /// </summary>
        private const string United_States_US_English_U77 =
            "https://www.instrument-vendor.example/service/instrument-optimization/digitalsolutions";

        /// <summary>
        /// These codes are matched ordinally and with case, so "EN" does not match "en".
        /// </summary>
        private const string LanguageCode1 = "language-1";
        private const string LanguageCode2 = "language-2";
        private const string LanguageCode3 = "language-3";
        private const string LanguageCode4 = "language-4";
        private const string LanguageCode5 = "language-5";
        private const string LanguageCode6 = "language-6";
        private const string LanguageCode7 = "language-7";
        private const string EnglishLanguageCode = "en";

        private const string TechnicalUrl1 = "https://www.instrument-vendor.example/language-1/digitalsolutions";
        private const string TechnicalUrl2 = "https://www.instrument-vendor.example/language-2/digitalsolutions";
        private const string TechnicalUrl3 = "https://www.instrument-vendor.example/language-3/digitalsolutions";
        private const string TechnicalUrl4 = "https://www.instrument-vendor.example/language-4/digitalsolutions";
        private const string TechnicalUrl5 = "https://www.instrument-vendor.example/language-5/digitalsolutions";
        private const string TechnicalUrl6 = "https://www.instrument-vendor.example/language-6/digitalsolutions";
        private const string TechnicalUrl7 = "https://www.instrument-vendor.example/language-7/digitalsolutions";
        private const string EnglishTechnicalUrl = "https://www.instrument-vendor.example/en/digitalsolutions";

        /// <summary>
        /// Gets the technical URL by language description.
        /// </summary>
        /// <param name="languageDescription">The language description.</param>
        /// <returns>The technical URL.</returns>
        public static string GetUrl(string languageDescription)
        {
            // Null, empty or whitespace-only input returns the fallback page before any splitting,
            // so Split never sees a null.
            if (string.IsNullOrWhiteSpace(languageDescription))
            {
                return United_States_US_English_U77;
            }

            string languageCode = languageDescription;
            // A description starting with "fr" in any case, such as "fr-CA", is kept whole and
            // must equal a code exactly. Any other description is cut at its first hyphen, so
            // "en-US" becomes "en".
            if (!languageDescription.StartsWith("fr", StringComparison.OrdinalIgnoreCase))
            {
                languageCode = languageDescription.Split('-')[0];
            }

            // For example, "en-US" becomes "en" and returns EnglishTechnicalUrl, while "EN-us"
            // becomes "EN", matches no case and returns the fallback page.
            switch (languageCode)
            {
                case LanguageCode1:
                    return TechnicalUrl1;
                case LanguageCode2:
                    return TechnicalUrl2;
                case LanguageCode3:
                    return TechnicalUrl3;
                case LanguageCode4:
                    return TechnicalUrl4;
                case LanguageCode5:
                    return TechnicalUrl5;
                case LanguageCode6:
                    return TechnicalUrl6;
                case LanguageCode7:
                    return TechnicalUrl7;
                case EnglishLanguageCode:
                    return EnglishTechnicalUrl;
                default:
                    return United_States_US_English_U77;
            }
        }
    }
}
