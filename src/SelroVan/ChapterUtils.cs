using System.Collections.Generic;

namespace SelroVan
{
    public static class ChapterUtils
    {
        /// <summary>
        /// Maps chapter number to challenge ids ordered by mission, with mission 1 at index 0.
        /// </summary>
        private static Dictionary<int, List<int>> victoryChallenges;

        static ChapterUtils()
        {
            // Fills a local first and assigns the static field last, so the field is only set once
            // every chapter is added.
            Dictionary<int, List<int>> victoryChallenges = new Dictionary<int, List<int>>();
            
            victoryChallenges.Add(1, new List<int> { 38, 1048, 1049, 1050, 1051, 1072 });
            
            victoryChallenges.Add(2, new List<int> { 1043, 1073, 1074, 1069, 1070, 1044 });
            
           victoryChallenges.Add(3, new List<int> { 1047, 1075, 40, 1042, 1063, 1071, 1066 });            
            
            // Chapter 4 is both the highest chapter here and Constants.COMING_SOON_CHAPTER_INDEX.
            victoryChallenges.Add(4, new List<int> { 1123, 1127, 1160, 1133, 1139, 1152, 1141, 1146, 1147, 1148 });
            
            ChapterUtils.victoryChallenges = victoryChallenges;
        }

        /// <summary>
        /// Retrieves the victory challenge id on a given chapter and mission index in chapter.
        /// There is a dictionary which holds the victory challenge id's for each mission in each chapter.
        /// </summary>
        /// <param name="chapter">Chapter index</param>
        /// <param name="missionInChapterIndex">Mission index</param>
        /// <returns>The Victory Challenge Id</returns>
        public static int GetVictoryChallengeId(int chapter, int missionInChapterIndex)
        {
            if (HasVictoryChallengeInChapter(chapter, missionInChapterIndex))
            {
                // The mission index is 1-based, so chapter 2 mission 1 gives 1043.
                return GetVictoryChallenges(chapter)[missionInChapterIndex - 1];
            }
            // An unknown chapter or an out-of-range mission gives -1.
            return -1;
        }

        /// <summary>
        /// Check if a given chapter has victory challenges
        /// </summary>
        /// <param name="chapter">Chapter index</param>
        /// <returns>boolean value</returns>
        public static bool HasChapter(int chapter)
        {
            return victoryChallenges.ContainsKey(chapter);
        }

        /// <summary>
        /// Returns true if a given chapter index and mission index in chapter hold a victory challenge id
        /// </summary>
        /// <param name="chapter">Chapter index</param>
        /// <param name="missionInChapterIndex">Mission index</param>
        /// <returns>boolean value</returns>
        public static bool HasVictoryChallengeInChapter(int chapter, int missionInChapterIndex)
        {
            // Accepts 1 to Count inclusive, e.g. 1 to 7 for chapter 3; 0 and negatives are
            // rejected.
            return HasChapter(chapter) && missionInChapterIndex > 0 && missionInChapterIndex <= victoryChallenges[chapter].Count;
        }

        /// <summary>
        /// Retrieves a list of all victory challenge id's for a given chapter
        /// </summary>
        /// <param name="chapter">Chapter index</param>
        /// <returns>Victory challenge id's of the chapter</returns>
        public static List<int> GetVictoryChallenges(int chapter)
        {
            // Returns the stored list itself, so changing it changes later lookups; an unknown
            // chapter gets a new empty list.
            return HasChapter(chapter) ? victoryChallenges[chapter] : new List<int>();
        }

        public static int GetMaxChapter() {
            // Starting at 0 means 0 comes back if no chapters exist; with the table above the
            // result is 4.
            int maxChapter = 0;
            foreach(int chapterIndex in victoryChallenges.Keys) {
                maxChapter = maxChapter < chapterIndex ? chapterIndex : maxChapter;
            }
            return maxChapter;
        }
    }
}
