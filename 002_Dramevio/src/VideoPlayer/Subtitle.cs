/*
 * Converts one subtitle cue between its property form and the plain SubtitleModel. GetSerialized
 * copies starttime, duration and text into start, end and text, and SetSerialized copies them
 * back. The model's id is not touched.
 */
using System;

namespace VideoPlayer
{
	[Serializable]
	public class Subtitle : ISerializable<SubtitleModel>
	{
		public float starttime { get; set; }
		public float duration  { get; set; }
		public string text  { get; set; }

		public SubtitleModel GetSerialized()
		{
			var model = new SubtitleModel();
			model.end = duration;
			model.start = starttime;
			model.text = text;

			return model;
		}

		public void SetSerialized(SubtitleModel serialized)
		{
			starttime = serialized.start;
			duration = serialized.end;
			text = serialized.text;
		}
	}

	public class SubtitleModel
	{
		public int id;
		public float start;
		public float end;
		public string text;
	}
}
