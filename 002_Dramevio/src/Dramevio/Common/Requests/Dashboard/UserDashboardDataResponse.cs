/*
 * Describes the dashboard reply, deserialized from JSON by field name: users and classes keyed by
 * string, and dashboard data per key with summary, ASR and ranking sections. Most counts arrive as
 * strings, while the attendance figures are integers.
 */
using System.Collections.Generic;

using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Dashboard
{
	public class UserDashboardDataResponse : DataResponse
	{
		public Dictionary<string, DashboardUser> users;

		public Dictionary<string, DashboardClass> classes;

		/// <summary>
		/// Each entry bundles the summary, ASR and ranking sections; any section missing from the
		/// JSON stays null.
		/// </summary>
		public Dictionary<string, DashboardData> featureDashboardData;
		
		public class DashboardClass
		{
			public string name;
		}

		public class DashboardUser
		{
			public string name;
			public string username;
			public string icon;
		}

		public class DashboardData
		{
			public Summary summary;
			public ASR asrLevelAnalysis;
			public Ranking ranking;

			public class Summary
			{
				public Result result;
				public Attendance attendance;
				public ProgressByPackage progressByPackage;

				public class Result
				{
					public string points;
					public string stars;
					public string learnedWords;
					public string learnedWordsTotal;
					public string learnedDialogs;
					public string learnedDialogsTotal;
					public string learnedSentences;
					public string learnedSentencesTotal;
					public string problemWords;
					public string problemDialogs;
					public string problemSentences;
				}

				public class Attendance
				{
					public bool useDateFilter;
					public int periodOfLearning;
					public int durationOfLearning;
					public string frequency;
					public int totalAttendance;
				}

				public class ProgressByPackage
				{
					public Dictionary<string, string> values;
				}
			}

			public class ASR
			{
				public Difficulty lowDifficulty;

				public class Difficulty
				{
					public string totalTimes;
					public string good;
					public string moderate;
					public string fair;
					public string poor;
				}
			}

			public class Ranking
			{
				public RankingBy byDuration;
				public RankingBy byTotalPoints;
				public RankingBy byProgress;
				public RankingBy byStars;

				/// <summary>
				/// One shape serves all four rankings: a date-filter flag and entries keyed by
				/// string, each holding a userId and its value as text.
				/// </summary>
				public class RankingBy
				{
					public bool useDateFilter;
					public Dictionary<string, RankingUserData> values;

					public class RankingUserData
					{
						public string userId;
						public string value;
					}
				}
			}
		}
	}
}
