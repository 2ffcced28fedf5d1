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
        // The name the quiz uses for Close
        Quit = Close
    }
}
