/*
 * Kinds of documents that can be searched, and the three match-quality bands used to score
 * results.
 */
namespace search_shared.SearchFullText
{
    public enum DocumentsType
    {
        NOTE,
        CARD,
        FLASHCARD,
        MEMO,
        BOOKPAGE
    }

    public enum Color
    {
        GREEN,
        BLUE,
        RED,
    }
}
