using System;

namespace leitner_shared
{
    /// <summary>
    /// Random numbers usable from any thread (the session shuffle).
    /// </summary>
    public static class ThreadSafeRandom
    {
        public static Random Instance => Random.Shared;
    }
}
