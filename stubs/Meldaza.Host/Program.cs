namespace Meldaza.Host { static class Program { static void Main() { } } }
