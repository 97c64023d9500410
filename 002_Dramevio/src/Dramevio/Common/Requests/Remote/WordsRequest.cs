/*
 * Posts the caller's string-to-string map as getWords inside a JSON object, sent under the
 * getWords argument; the reply is read as WordsResponse.
 */
using System.Collections.Generic;
using Dramevio.Common.Requests.Core;
using Dramevio.Common.Utils;

namespace Dramevio.Common.Requests.Remote
{
	public class WordsRequest : SyncRequest<WordsResponse> 
	{
		readonly Dictionary<string, string> _wordsTimestamps;

		public WordsRequest(Dictionary<string, string> wordsTimestamps)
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
			postData.getWords = _wordsTimestamps;

			Dictionary<string, string> headers = new Dictionary<string, string> ();
			headers.Add ("getWords", Json.SerializeToString(postData, true));

			return headers;
		}

		private class WordsPostData
		{
			public Dictionary<string, string> getWords = new Dictionary<string, string>();
		}
	}
}
