/*
 * Posts the caller's string-to-string map as getLocaleIndependentWords inside a JSON object, sent
 * under the getWords argument; the reply is read as WordsIndependentResponse.
 */
using System.Collections.Generic;
using Dramevio.Common.Requests.Core;
using Dramevio.Common.Utils;

namespace Dramevio.Common.Requests.Remote
{
	public class WordsIndependentRequest : SyncRequest<WordsIndependentResponse> 
	{
		readonly Dictionary<string, string> _wordsTimestamps;

		public WordsIndependentRequest(Dictionary<string, string> wordsTimestamps)
		{
			_wordsTimestamps = wordsTimestamps;
		}

		/// <summary>
		/// The map is held by reference, not copied, so its contents at the moment this runs are
		/// what get sent.
		/// </summary>
		public override Dictionary<string, string> CollectPostArgs ()
		{
			WordsPostData postData = new WordsPostData ();
			postData.getLocaleIndependentWords = _wordsTimestamps;

			Dictionary<string, string> headers = new Dictionary<string, string> ();
			headers.Add ("getWords", Json.SerializeToString(postData, true));

			return headers;
		}

		private class WordsPostData
		{
			public Dictionary<string, string> getLocaleIndependentWords = new Dictionary<string, string>();
		}
	}
}
