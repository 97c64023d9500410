/*
 * Converts a clip's subtitle list between Subtitle objects and plain models, element by element.
 * The model can also look up the cue shown at a given playback time.
 */
using System;

namespace VideoPlayer
{
	[Serializable]
	public class Subtitles : ISerializable<SubtitlesModel>
	{
		public string clipKey  { get; set; }
		public string language    { get; set; }

		public Subtitle[] items  { get; set; }

		public SubtitlesModel GetSerialized()
		{
			var subs = new SubtitleModel[items.Length];

			for (int i = 0; i < items.Length; ++i)
			{
				subs[i] = items[i].GetSerialized();
			}

			var model = new SubtitlesModel();
			model.language = this.language;
			model.clipKey = this.clipKey;
			model.subs = subs;

			return model;
		}

		public void SetSerialized(SubtitlesModel serialized)
		{
			clipKey = serialized.clipKey;
			language = serialized.language;
			// The item array is rebuilt at the model's length, so any earlier items are discarded.
			items = new Subtitle[serialized.subs.Length];

			for (int i = 0; i < items.Length; ++i)
			{
				items[i] = new Subtitle();
				items[i].SetSerialized(serialized.subs[i]);
			}
		}
	}

	public class SubtitlesModel
	{
		public string clipKey;
		public string language;
		public SubtitleModel[] subs;

		public SubtitlesModel()
		{
			// Starts empty so that GetActualSub on a fresh model returns null instead of failing.
			subs = new SubtitleModel[0];
		}

		public SubtitleModel GetActualSub(double progress)
		{
			for (int i = 0; i < subs.Length; ++i)
			{
				// Both bounds are exclusive and the first match wins. For example, a cue from 1 to
				// 3 matches 2.0 but not 1.0 or 3.0.
				if (subs[i].start < progress && subs[i].end > progress)
				{
					return subs[i];
				}
			}
			return null;
		}
	}
}
