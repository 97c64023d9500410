/*
 * Groups packages under one category and exposes star, score and point totals summed over them on
 * every access, so Packages must be non-null. Package changes arrive through PackageChanged and
 * are re-raised as OnCategoryChanged.
 */
using Dramevio.Common.Localization.Features;
using System.Collections.Generic;
using System.Linq;

namespace Dramevio.LessonsStructure.Model
{
    public class Category
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Icon { get; set; }
        public List<Package> Packages { get; set; }
        public bool Enabled { get; set; }
        public int Order { get; set; }

        public int StarsCount { get { return Packages.Sum(p => p.StarsCount); } }
        public int Score { get { return Packages.Sum(p => p.Score); } }
        public int Points { get { return Packages.Sum(p => p.Points); } }
        public int MaxStarsCount { get { return Packages.Sum(p => p.MaxStarsCount); } }

        public event CategoryEventHandler OnCategoryChanged;
        public delegate void CategoryEventHandler(Category category);

        public void PackageChanged(Package package)
        {
            CategoryChanged();
        }

        private void CategoryChanged()
        {
            if (OnCategoryChanged != null)
            {
                OnCategoryChanged(this);
            }
        }
    }
}
