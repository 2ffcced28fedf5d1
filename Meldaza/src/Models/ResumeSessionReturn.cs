namespace Meldaza.Models
{
    /// <summary>
    /// The user's choice when an interrupted session is found.
    /// </summary>
    public enum ResumeSessionReturn
    {
        Resume,
        End,
        Close,
        // the quiz stays on its cards; the popup's buttons give the other three
        Quit
    }
}
