using System;
using Dramevio.Common.Localization;
using Dramevio.Common.Requests.Core;
using Dramevio.Common.Utils;

namespace Dramevio.Common.DataManagment.Receivers
{
	/// <summary>
	/// Loads a subtitles dictionary through the localization receiver and converts it into a
	/// VideoPlayer.SubtitlesModel for the caller's callback. After a successful load, the handler
	/// fetches the dictionary for the subtitle id and locale. Its keys encode id, start and end
	/// time, and its values hold the text. A nested parser converts between that key format and
	/// subtitle records in both directions.
	/// </summary>
	public class SubtitlesReceiver : LocalizationReceiver
	{
	    private readonly Action<VideoPlayer.SubtitlesModel> _onRecieveCallback;
	    private readonly string _subtitileId;
	    private readonly string _locale;

	    public SubtitlesReceiver(string locale, Action<VideoPlayer.SubtitlesModel> onRecieveCallback, params string[] dictionariesKeys)
			: base(locale, true, dictionariesKeys)
	    {
	        _locale = locale;
	        // Only a single dictionary key names a subtitle set; any other count falls back to the
	        // id "InvalidSubtitles".
	        _subtitileId = dictionariesKeys.Length==1?dictionariesKeys[0]:"InvalidSubtitles";
	        _onRecieveCallback = onRecieveCallback;
	        OnReceive += OnLocalizationStringsRecieved;
		}

	    private void OnLocalizationStringsRecieved(bool isLoaded, string error, DataErrorType errorType)
	    {
            // Failed loads never reach the callback, so the caller gets no notification on
            // failure.
            if(!isLoaded) return;

	        var model = LocalizationManager.Instance.GetLocalizedDictionary(_subtitileId, _locale);

	        var subtitles = DramevioSubtitleParser.FromDramevioModel(model);

	        if (_onRecieveCallback != null)
	            _onRecieveCallback(subtitles);
	    }

        private static class DramevioSubtitleParser
	    {
	        public static  System.Collections.Generic.Dictionary<string,string> ToDramevioModel(VideoPlayer.SubtitlesModel ssm)
	        {
	            var output = new System.Collections.Generic.Dictionary<string, string>();
                for (int i = 0; i < ssm.subs.Length; i++)
	            {
	                VideoPlayer.SubtitleModel subtitle = ssm.subs[i];
	                // Keys have the form 'id.start - end' with a three-digit id and HH:MM:SS,mmm
	                // times; id 7 from 1.5 s to 3.25 s gives '007.00:00:01,500 - 00:00:03,250'.
	                string key =
	                    new System.Text.StringBuilder().Append($"{subtitle.id:D3}").Append('.')
						.Append(TimeToString(subtitle.start)).Append(" - ")
	                        .Append(TimeToString(subtitle.end)).ToString();
	                // Two subtitles with the same id and times produce the same key, and
	                // Dictionary.Add throws on the second one.
	                output.Add(key, subtitle.text);
	            }
	            return output;
	        }

	        public static VideoPlayer.SubtitlesModel FromDramevioModel(System.Collections.Generic.Dictionary<string,string> model)
	        {
	            // An empty dictionary returns a model with empty clip key and language and no subs
	            // assigned.
	            var result = new VideoPlayer.SubtitlesModel() {clipKey = string.Empty, language = string.Empty};
                if (model.Count == 0)
	            {
	                UnityEngine.Debug.LogError("Subtitles is missing");
	                return result;
	            }
	            result.subs = new VideoPlayer.SubtitleModel[model.Count];

	            try
                {
                    int index = 0;
	                // Records are filled in the dictionary's enumeration order, not sorted by id
	                // or time.
	                foreach (var rec in model)
	                {
	                    // Splitting on '.' and '-' gives the id, the start time and the end time,
	                    // since times use ',' before milliseconds; the spaces left around the
	                    // times are accepted by Int32.Parse.
	                    string[] splitParams = rec.Key.Split(new Char[] { '.', '-' });
	                    
                        result.subs[index] = new VideoPlayer.SubtitleModel()
	                    {
                            id = Int32.Parse(splitParams[0]),
                            start = StringToTime(splitParams[1]),
                            end = StringToTime(splitParams[2]),
                            text = rec.Value
	                    };
	                    index++;
	                }
                }
	            catch (Exception)
	            {
	                UnityEngine.Debug.LogError("Subtitles parsing error");
	            }
	            return result;
	        }

	        private static string TimeToString(float seconds)
	        {
	            System.Text.StringBuilder sbResult = new System.Text.StringBuilder();
	            // ts.Hours drops whole days, so only times under 24 hours survive a round trip.
	            TimeSpan ts = TimeSpan.FromSeconds(seconds);

	            sbResult.Append($"{ts.Hours:D2}");
	            sbResult.Append(':');
	            sbResult.Append($"{ts.Minutes:D2}");
	            sbResult.Append(':');
	            sbResult.Append($"{ts.Seconds:D2}");
	            sbResult.Append(',');
	            sbResult.Append($"{ts.Milliseconds:D3}");
				
	            return sbResult.ToString();
	        }

	        /// <summary>
	        /// Expects HH:MM:SS,mmm; '00:01:02,250' becomes 1 min 2.25 s and returns 62.25.
	        /// </summary>
	        private static float StringToTime(string input)
	        {
	            string[] timeParams = input.Split(new Char[] { ':', ',' });
	            TimeSpan result = new TimeSpan(0, Int32.Parse(timeParams[0]), Int32.Parse(timeParams[1]), Int32.Parse(timeParams[2]), Int32.Parse(timeParams[3]));

	            return (float)result.TotalSeconds;
	        }
	    }
	}
}
