/*
 * Holds one lesson's access flags, score and pass count. Each setter except PassedCount's raises
 * OnLessonChanged when its value changes; those for IsFree, Owned, IsImplemented and Score also
 * notify ParentPackage, which may recompute order locks. Enabled and LessonLockReason are derived
 * from these flags on every read.
 */
using Dramevio.Common.Localization;
using UnityEngine;

namespace Dramevio.LessonsStructure.Model
{
    public class Lesson
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public string Icon { get; set; }
        /// <summary>
        /// Requires access (free or owned), an implementation, and no order lock. For example,
        /// IsFree false, Owned true, IsImplemented true and LockedByOrder false gives true.
        /// </summary>
        public bool Enabled { get { return (IsFree || Owned) && IsImplemented && !LockedByOrder; } }
        public int Order { get; set; }

        public Package ParentPackage { get; set; }

        private bool _isFree;
        public bool IsFree
        {
            get
            {
                return _isFree;
            }
            set
            {
                if (_isFree != value)
                {
                    _isFree = value;
                    LessonChanged();
                }
            }
        }

        private bool _owned;
        public bool Owned
        {
            get
            {
                return _owned;
            }
            set
            {
                if (_owned != value)
                {
                    _owned = value;
                    LessonChanged();
                }
            }
        }

        private bool _isImplemented;
        public bool IsImplemented
        {
            get
            {
                return _isImplemented;
            }
            set
            {
                if (_isImplemented != value)
                {
                    _isImplemented = value;
                    LessonChanged();
                }
            }
        }

        /// <summary>
        /// Checks causes in priority order. Once not implemented and not owned-or-free are ruled
        /// out, the only remaining reason for being disabled is LockedByOrder. An enabled lesson
        /// returns "".
        /// </summary>
        public string LessonLockReason
        {
            get
            {
                if (Enabled) return "";
                if (!IsImplemented) return CommonLocalization.LessonLocked;
                if (!Owned && !IsFree) return CommonLocalization.LessonNotOwned;
                return CommonLocalization.LessonNotAchieved;
            }
        }

        private int _score;
        public int Score
        {
            get
            {
                return _score;
            }
            set
            {
                if (_score != value)
                {
                    _score = value;
                    LessonChanged();
                }
            }
        }

        private int _passedCount;
        public int PassedCount
        {
            get
            {
                return _passedCount;
            }
            // Raises no event, so a change in stars or Completed alone does not notify the package
            // or trigger relocking.
            set
            {
                if (_passedCount != value)
                {
                    _passedCount = value;
                }
            }
        }

        /// <summary>
        /// Capped at MAX_STARS_COUNT: a PassedCount of 6 gives 4 stars.
        /// </summary>
        public int StarsCount { get { return Mathf.Min(PassedCount, MAX_STARS_COUNT); } }
        public int MaxStarsCount { get { return MAX_STARS_COUNT; } }

        /// <summary>
        /// True once the lesson has been passed at least once.
        /// </summary>
        public bool Completed { get { return StarsCount > 0; } }

        private bool _lockedByOrder;
        public bool LockedByOrder
        {
            get
            {
                return _lockedByOrder;
            }
            // Package.UpdateLessonsOrderLocks sets this property, so notifying the package here
            // would call back into that relocking.
            set
            {
                if (_lockedByOrder != value)
                {
                    _lockedByOrder = value;
                    LessonChanged(false);
                }
            }
        }

        public const int MAX_STARS_COUNT = 4;

        public event LessonEventHandler OnLessonChanged;
        public delegate void LessonEventHandler(Lesson lesson);

        /// <summary>
        /// Raises the lesson's own event first, then forwards to the parent package when asked and
        /// one is set.
        /// </summary>
        private void LessonChanged(bool updatePackage = true)
        {
            if (OnLessonChanged != null)
            {
                OnLessonChanged(this);
            }

            if (updatePackage && ParentPackage != null)
            {
                ParentPackage.LessonChanged(this);
            }
        }
    }
}
