using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The countries by their two-letter code, taken from the platform's region data.
/// </summary>
public static class CountryList {
    public class CountryInfo {
        public string code;

        /// <summary>
        /// The flag art is loaded from "Flags/" plus the code.
        /// </summary>
        public Sprite getFlag () {
            return Resources.Load<Sprite>("Flags/" + code);
        }
    }

    static Dictionary<string, CountryInfo> countries;

    /// <summary>
    /// Any letter case; null for an unknown code.
    /// </summary>
    public static CountryInfo getCountryByCode (string code) {
        if (countries == null) {
            countries = new Dictionary<string, CountryInfo>(StringComparer.OrdinalIgnoreCase);
            foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.SpecificCultures)) {
                string regionCode = new RegionInfo(culture.Name).TwoLetterISORegionName;
                // Codes of areas larger than a country ("001", "419") are numbers.
                if (regionCode.Length == 2 && char.IsLetter(regionCode[0])) {
                    countries[regionCode] = new CountryInfo { code = regionCode };
                }
            }
        }
        CountryInfo country;
        return code != null && countries.TryGetValue(code, out country) ? country : null;
    }
}
