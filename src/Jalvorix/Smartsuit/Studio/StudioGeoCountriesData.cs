/*
 * Builds the country list from a CSV asset, skipping the first line and keeping only the first row
 * seen for each country name. Quoted fields are kept whole and unquoted text is split on commas,
 * dropping empty entries. Column 5 gives the full name, and 6 and 7 give the two codes, both
 * lowercased and trimmed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{

    [Serializable]
    [CreateAssetMenu(fileName = "Countries.Asset", menuName = "Studio/Sources/Studio Data Countries", order = 2)]
    public class StudioGeoCountriesData : StudioDataSource<GeoCountry>
    {


        public TextAsset rawDataCSV;

        [ContextMenu("Initialize")]
        public override void Init()
        {
            Debug.LogError("Initialinzing countries!!");
            Clear();


            var lines = rawDataCSV.text.Split('\n');
            // The dictionary key decides uniqueness by full name; the stored code value is not
            // read here.
            var uniqueCountry = new Dictionary<string, string>();
            for (int i = 1; i < lines.Length; i++)
            {
                if (string.IsNullOrEmpty(lines[i]))
                    continue;

                var invisibleQuotes = lines[i].Split('\"');
                var pieces = new List<string>();
                try
                {
                    for (int ii = 0; ii < invisibleQuotes.Length; ii++)
                    {
                        if (ii % 2 == 0)
                        {

                            var sPieces = invisibleQuotes[ii].Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries);
                            pieces.AddRange(sPieces);
                        }
                        else
                        {
                            pieces.Add(invisibleQuotes[ii]);
                        }
                    }
                    var newCountry = new GeoCountry
                    {
                        fullname = pieces[5].Trim(),
                        iso2Code = pieces[6].ToLowerInvariant().Trim(),
                        iso3Code = pieces[7].ToLowerInvariant().Trim()
                    };


                    if (!uniqueCountry.ContainsKey(newCountry.fullname))
                    {
                        this._data.Add(newCountry);
                        uniqueCountry.Add(newCountry.fullname, newCountry.iso2Code);
                    }
                }
                catch (Exception)
                {
                    // Unlike the cities parser, a bad line is only logged and skipped, so Init
                    // continues with the next line.
                    Debug.Log("line: " + lines[i]);
                    Debug.Log("quotes: " + invisibleQuotes.Length);
                    foreach (var q in pieces)
                    {
                        Debug.Log(q);
                    }
                }
            }

        }
    }
}
