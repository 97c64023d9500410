/*
 * Holds a package's lessons, ownership, expiry and ordering mode. Changes bubble up through
 * PackageChanged, which raises OnPackageChanged and then notifies the parent category. Lessons
 * report changes through LessonChanged, which also re-evaluates order locks while OrderByLesson is
 * on. Those locks leave unlocked only the lowest-ordered uncompleted lessons.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dramevio.LessonsStructure.Model
{
    public class Package
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Icon { get; set; }
        public int Points { get; set; }
        public List<Lesson> Lessons { get; set; }
        public int Order { get; set; }

        public Category ParentCategory { get; set; }

        private bool _owned;
        public bool Owned
        {
            get
            {
                return _owned;
            }
            set
            {
                // Raises the change event even when the value is unchanged, so every ownership
                // pass notifies listeners for every package.
                _owned = value;

                PackageChanged();
            }
        }

        private int _daysLeft;
        public int DaysLeft
        {
            get
            {
                return _daysLeft;
            }
            set
            {
                _daysLeft = value;

                PackageChanged();
            }
        }

        /// <summary>
        /// Holds a DateTime encoded with ToBinary, which is how the service stores and decodes it.
        /// </summary>
        private long _expirationDate;
        public long ExpirationDate
        {
            get
            {
                return _expirationDate;
            }
            set
            {
                _expirationDate = value;

                PackageChanged();
            }
        }

        private bool _orderByLesson;
        public bool OrderByLesson
        {
            get
            {
                return _orderByLesson;
            }
            set
            {
                // Locks are recomputed before the event is raised, so listeners already see the
                // new lock state.
                if (_orderByLesson != value)
                {
                    _orderByLesson = value;

                    UpdateLessonsOrderLocks();

                    PackageChanged();
                }
            }
        }

        /// <summary>
        /// Stars count only implemented lessons, while Score sums every lesson.
        /// </summary>
        public int StarsCount { get { return Lessons.Sum(l => (l.IsImplemented ? l.StarsCount : 0)); } }
        public int MaxStarsCount { get { return Lessons.Sum(l => (l.IsImplemented ? l.MaxStarsCount : 0)); } }
        public int Score { get { return Lessons.Sum(l => l.Score); } }

        public event PackageEventHandler OnPackageChanged;
        public delegate void PackageEventHandler(Package package);

        /// <summary>
        /// The lesson argument is not consulted: any lesson change notifies listeners and, under
        /// ordering, recomputes every lesson's lock.
        /// </summary>
        public void LessonChanged(Lesson lesson)
        {
            PackageChanged();

            if (OrderByLesson)
            {
                UpdateLessonsOrderLocks();
            }
        }

        private void PackageChanged()
        {
            if (OnPackageChanged != null)
            {
                OnPackageChanged(this);
            }

            if (ParentCategory != null)
            {
                ParentCategory.PackageChanged(this);
            }
        }

        /// <summary>
        /// Only uncompleted, implemented lessons are touched; completed or unimplemented ones keep
        /// their current LockedByOrder. Among the touched lessons, those with the smallest Order
        /// are unlocked and the rest locked. For example, Orders 0 (completed), 1, 1 and 2 unlock
        /// both Order-1 lessons and lock the Order-2 one. When every lesson is completed, nothing
        /// changes.
        /// </summary>
        private void UpdateLessonsOrderLocks()
        {
            if (OrderByLesson)
            {
                List<Lesson> lessonsNotCompleted = Lessons.FindAll((l) => { return !l.Completed && l.IsImplemented; });

                if (lessonsNotCompleted.Any())
                {
                    int firstOrderNumber = int.MaxValue;

                    foreach (Lesson lesson in lessonsNotCompleted)
                    {
                        if (lesson.Order < firstOrderNumber)
                        {
                            firstOrderNumber = lesson.Order;
                        }
                    }

                    lessonsNotCompleted.ForEach((l) => { l.LockedByOrder = (l.Order != firstOrderNumber); });
                }
            }
            else
            {
                // Turning ordering off clears the lock on every lesson.
                Lessons.ForEach((l) => { l.LockedByOrder = false; });
            }
        }
    }
}
