/*
 * Finds a chapter's neighbours by stepping its Index one down or one up in the curriculum's
 * chapter list. Theme navigation uses these to cross chapter boundaries.
 */
namespace TalreLin.School.Core.Curriculum
{
    public static class IChapterInfoExtensions
    {
        /// <summary>
        /// Returns null for the first chapter.
        /// </summary>
        public static IChapterInfo GetPrevious(this IChapterInfo chapterInfo)
        {
            int previousIndex = chapterInfo.Index - 1;
            // The bounds check returns null instead of throwing: Index 0 gives -1 and so null. The
            // upper check also covers an Index past the end of the list.
            bool previousExists = previousIndex >= 0 && previousIndex < chapterInfo.Curriculum.Chapters.Count;
            return previousExists ? chapterInfo.Curriculum.Chapters[previousIndex] : null;
        }

        /// <summary>
        /// Returns null for the last chapter.
        /// </summary>
        public static IChapterInfo GetNext(this IChapterInfo chapterInfo)
        {
            int nextIndex = chapterInfo.Index + 1;
            bool nextExists = nextIndex >= 0 && nextIndex < chapterInfo.Curriculum.Chapters.Count;
            return nextExists ? chapterInfo.Curriculum.Chapters[nextIndex] : null;
        }
    }
}
