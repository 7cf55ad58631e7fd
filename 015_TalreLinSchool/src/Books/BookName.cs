/*
 * Names the book types, including answer variants, ten stories and Unknown.
 */
namespace TalreLin.School.Books
{
    public enum BookName
    {
        Conversation, Work, Work_Answers, Work2, Work2_Answers, PrintOuts,
        Story1, Story2, Story3, Story4, Story5, Story6, Story7, Story8, Story9, Story10,
        Image, Opening, RichTasks, Unknown
    }
}
