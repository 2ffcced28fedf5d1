/*
 * Parses a session's JSON at a full path, returning a bool.
 */
namespace main_shared.Domain.Plateform.Base
{
    public interface IJsonDocumentParser
    {
        bool ParserJsonSession(int session, string jsonfullpath);
    }
}
