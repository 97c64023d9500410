/*
 * Within each locale of a strings response, merges every dictionary whose key starts with
 * "package" into one dictionary named "packages". The merged entry holds the union of their
 * strings and the highest timestamp among them. The source dictionaries are removed, so later
 * readers find all package strings under a single key.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using KvpStrPair = System.Collections.Generic.KeyValuePair<string, string>;
using KvpPackagesPair = System.Collections.Generic.KeyValuePair<string, Dramevio.Common.Requests.Remote.LocalizedStringsResponse.StringsData>;
using KvpDictStrStrPair = System.Collections.Generic.KeyValuePair<string, System.Collections.Generic.Dictionary<string, Dramevio.Common.Requests.Remote.LocalizedStringsResponse.StringsData>>;
using Dramevio.Common.Requests.Remote;
 
public static class PackagesResponseProcessor
{
    public const string PACKAGES_DICTIONARY_NAME = "packages";
 
    public static void UpdateChangedPackages(LocalizedStringsResponse stringsResponse)
    {
        if (
            stringsResponse != null && stringsResponse.localeDictionaryStringsData != null)
            foreach (var updatedLocalePair in stringsResponse.localeDictionaryStringsData)
                UpdatePackagesSet(updatedLocalePair);
    }
 
    private static void UpdatePackagesSet(KvpDictStrStrPair updatedLocalePair)
    {
        // This is a snapshot list, so removing the matched keys inside the loop does not disturb
        // the iteration. An existing "packages" entry also matches the prefix, so it is folded in
        // and removed, and the final Add does not collide.
        var packagesList =
            updatedLocalePair.Value.Where(d => d.Key.StartsWith("package"))
                .ToList();
 
        if (packagesList.Any())
        {
            var packagesEntry = new LocalizedStringsResponse.StringsData { strings = new Dictionary<string, string>(), timestamp = 0 };
 
            for (var p = 0; p < packagesList.Count(); p++)
            {
                KvpPackagesPair packageKvp = packagesList.ElementAt(p);
                foreach (KvpStrPair stringsKvp in packageKvp.Value.strings)
                    packagesEntry.strings.Add(stringsKvp.Key, stringsKvp.Value);
 
                // For example, package_a at timestamp 5 and package_b at timestamp 9 give the
                // merged entry timestamp 9.
                if (packageKvp.Value.timestamp > packagesEntry.timestamp)
                    packagesEntry.timestamp = packageKvp.Value.timestamp;
 
                updatedLocalePair.Value.Remove(packageKvp.Key);
            }
 
            updatedLocalePair.Value.Add(PACKAGES_DICTIONARY_NAME, packagesEntry);
        }
    }
}
