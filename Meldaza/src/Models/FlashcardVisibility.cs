/*
 * Which sides of a flashcard show. FrontAndBack, at 0, is the default.
 */
namespace Meldaza.Models
{
    public enum FlashcardVisibility
    {
        FrontAndBack,
        Front,
        Back
    }
}
