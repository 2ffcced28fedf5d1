namespace Meldaza.Helpers
{
    /// <summary>
    /// The characters a folder, note or search name may not hold (those a file name may not).
    /// </summary>
    public static class RegexHelper
    {
        public const string InvalidNameCharactersRegex = "[\\\\/:*?\"<>|]";
    }
}
