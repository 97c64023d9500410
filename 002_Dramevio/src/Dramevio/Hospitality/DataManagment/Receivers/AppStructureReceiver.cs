/*
 * Synchronises the lesson structure with the server and builds the app's lesson tree from the
 * result. The constructor has two paths. It either loads an emulated structure straight into the
 * app and builds no request, or batches the lesson result upload, owned packages, learning
 * progress, categories and packages into one merged sync request, each carrying a timestamp from
 * the local database. On success each result passes through the response cache and the sent lesson
 * reports are cleared. The new progress is then normalised and merged in LessonManager, the lesson
 * structure is built, and the progress is saved back to the cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dramevio.Common.Caching;
using Dramevio.Common.DataManagment.Receivers;
using Dramevio.Common.Requests.Core;
using Dramevio.Common.Requests.Remote;
using Dramevio.Core;
using Dramevio.Hospitality.Lessons;
using Dramevio.LessonsStructure;
using UnityEngine;

namespace Dramevio.Hospitality.DataManagment.Receivers
{
	public class AppStructureReceiver : BaseReceiver
	{
		readonly IAppDataRequest _syncRequest;
		readonly OwnedPackagesRequest _ownedPackagesRequest;
		readonly LearningProgressRequest _progressRequest;
		readonly CategoriesRequest _categoriesRequest;
		readonly PackagesRequest _packagesRequest;
		readonly LessonsStructureService _parser;

		/// <summary>
		/// Filled in the success handler and read by LoadLessonsStructure, so that method must run
		/// after these assignments.
		/// </summary>
		PackagesResponse _packages;
		CategoriesResponse _categories;
		OwnedPackagesResponse _ownedPackages;

		public AppStructureReceiver()
			: base(true)
		{
			_parser = new LessonsStructureService();
			if (!AppSettings.Instance.USE_DLC && AppSettings.Instance.EmulatedStructure.IsEnabled)
			{
				Debug.Log("<color=blue>Using emulated lessons structure</color>");
				UnitySingleton<App>.Instance.Lessons = _parser.LoadEmulatedStructure();
				return;
			}

			var user = LocalDbManager.GetUser(AppSettings.Instance.AuthSettings.UserID);
			// Without a stored user record both timestamps are 0.
			var ownedPackagesTimestamp = user != null ? (long)user.OwnedPackagesTimestamp : 0;
			var learningProgressTimestamp = user != null ? (long)user.LearningProgressTimestamp : 0;

			_ownedPackagesRequest = new OwnedPackagesRequest(ownedPackagesTimestamp);
			_progressRequest      = new LearningProgressRequest(learningProgressTimestamp);
			// The pending reports are copied into a new list that goes with the lesson result
			// request in the same batch.
			var reports = new List<LessonResultRequest.BaseLessonReportData>();
			foreach (var baseReport in LessonManager.Reports)
			{
				reports.Add(baseReport);
			}

			var reqs = new List<ISyncRequest>
			{
				new LessonResultRequest(reports),
				_ownedPackagesRequest,
				
				_progressRequest
			};

			// Categories and packages use the timestamps of their cached responses and ask for
			// every configured feature id, not only the first.
			var categoriesTimestamp = LocalDbManager.GetResponseTimestamp<DbTableModelCategories>();
			var packagesTimestamp = LocalDbManager.GetResponseTimestamp<DbTableModelPackages>();
			_categoriesRequest = new CategoriesRequest(categoriesTimestamp, AppSettings.Instance.Features.Select(x => x.FeatureId).ToArray());
			_packagesRequest   = new PackagesRequest(packagesTimestamp, AppSettings.Instance.Features.Select(x => x.FeatureId).ToArray());
			reqs.Add(_categoriesRequest);
			reqs.Add(_packagesRequest);
			
			_syncRequest = SyncRequestHost.MergeOrCreate(
						   UnitySingleton<App>.Instance.ServerInfo.apiHost,
						   AppSettings.Instance.AuthSettings.UserID,
						   AppSettings.Instance.SPID,
						   AppSettings.Instance.API_VERSION,
						   AppSettings.Instance.CLOUDAPP_VERSION,
						   reqs.ToArray());
			_syncRequest.OnResponseSuccess += OnBaseStructureRecieved;
			_syncRequest.OnResponseFailure += OnBaseStructureFailed;
			
		}

		protected override void ReceiveInternal()
		{
			// A null sync request means the emulated structure was already loaded in the
			// constructor, so success is reported at once.
			if (_syncRequest != null)
				_syncRequest.Execute();
			else
				FireOnReceive(true, string.Empty);
		}

		void OnBaseStructureFailed(IAppDataRequest sender, object response)
		{
			FireOnReceive(false, sender.Error);
		}

		void OnBaseStructureRecieved(IAppDataRequest sender, object response)
		{
			// sync
			_categories = UpdateAndRetrieveFromCache(_categoriesRequest.Result);
			_packages = UpdateAndRetrieveFromCache(_packagesRequest.Result);
			_ownedPackages = UpdateAndRetrieveFromCache(_ownedPackagesRequest.Result);

			// This call takes a null argument and runs before the fresh progress result goes
			// through the same method. updatedProgress is the object that is merged into, used for
			// the lesson structure and saved to the cache.
			var updatedProgress = UpdateAndRetrieveFromCache<LearningProgressResponse>(null);

			var newProgress = UpdateAndRetrieveFromCache(_progressRequest.Result);
			// Anonymous users get generated temporary progress in place of the server result.
			if (AppSettings.Instance.AuthSettings.IsAnonUser)
			{
				newProgress = LessonManager.GenerateTemporaryProgress();
			}

			// Reports are cleared only after the batch that uploaded them has succeeded.
			LessonManager.ClearReports(AppSettings.Instance.AuthSettings.UserID);

			BuildNormalizedProgress(newProgress); // Building normalized progress for global results updating
			LessonManager.UpdateProgress(updatedProgress, newProgress);

			LoadLessonsStructure(updatedProgress);
			
			ResponseCaching.SaveToCache(updatedProgress, AppSettings.Instance.AuthSettings.UserID);

			FireOnReceive(true, string.Empty);
		}

		/// <summary>
		/// Fills LessonsNormProgresses for each package from lesson strings of the form
		/// best,worst,max, and keeps lessons already present. For "3,1,100" the entry gets
		/// numPassed 3, numFailed 1 and maxScore 100. A field that fails to parse becomes 0.
		/// </summary>
		void BuildNormalizedProgress(LearningProgressResponse newProgress)
		{
			if (newProgress.learningProgress == null)
				return;
			foreach (var package in newProgress.learningProgress)
			{
				foreach (var lessonIndex in package.Value.lessons)
				{
					if (package.Value.LessonsNormProgresses.ContainsKey(lessonIndex.Key))
						continue;

					string[] stars = lessonIndex.Value.Split(',');
					int bestStars, worstStars;
					int.TryParse(stars[0], out bestStars);
					int.TryParse(stars[1], out worstStars);

					int maxScore;
					int.TryParse(stars[2], out maxScore);

					package.Value.LessonsNormProgresses.Add(lessonIndex.Key, new LearningProgressResponse.LessonProgress() { maxScore = maxScore, numFailed = worstStars, numPassed = bestStars });
				}
			}
		}

		void LoadLessonsStructure(LearningProgressResponse learningProgress)
		{
			// Uses the owned package list from _ownedPackages and the learning progress dictionary
			// of the given response.
			UnitySingleton<App>.Instance.Lessons = _parser.LoadLessonsStructure(_categories, _packages, _ownedPackages.ownedPackages, learningProgress.learningProgress);
		}

		public override void Dispose()
		{
			base.Dispose();
			// Null when the emulated structure was used; only a running request is aborted.
			if (_syncRequest != null)
			{
				if (_syncRequest.State == RequestState.Running)
				{
					_syncRequest.Abort();
				}
			}
		}
	}
}
