/*
 * Cleans received localized strings in place, for both response shapes. In every locale
 * dictionary, entries with null or empty values are dropped and each literal backslash-n pair
 * becomes a real line break. A null response or a null locale map is ignored.
 */
using System.Linq;
using Dramevio.Common.Requests.Remote;
 
public static class LocalizationResponseProcessor
{
    public static void ParseSpecialSymbols(LocalizedStringsResponse2 respData)
    {
        if (respData == null || respData.localeDictionaryStringsData == null)
            return;
 
        // Each strings dictionary is replaced rather than edited. For example, entries a (empty)
        // and b (Hi\nthere) leave only b, with a line break after Hi.
        foreach (var dictStrings in respData.localeDictionaryStringsData)
            foreach (var stringData in dictStrings.Value)
                stringData.Value.strings =
                    stringData.Value.strings.Where(kv => !string.IsNullOrEmpty(kv.Value))
                        .Select(kv => new System.Collections.Generic.KeyValuePair<string, string>(kv.Key, kv.Value.Replace("\\n", "\n")))
                        .ToDictionary(kv => kv.Key, kv => kv.Value);
    }
 
	public static void ParseSpecialSymbols(LocalizedStringsResponse respData)
	{
		if (respData == null || respData.localeDictionaryStringsData == null)
			return;
 
		foreach (var dictStrings in respData.localeDictionaryStringsData)
			foreach (var stringData in dictStrings.Value)
				stringData.Value.strings =
					stringData.Value.strings.Where(kv => !string.IsNullOrEmpty(kv.Value))
						.Select(kv => new System.Collections.Generic.KeyValuePair<string, string>(kv.Key, kv.Value.Replace("\\n", "\n")))
						.ToDictionary(kv => kv.Key, kv => kv.Value);
	}
}
