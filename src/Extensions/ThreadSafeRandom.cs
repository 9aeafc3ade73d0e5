/*
 * Gives each thread its own lazily created Random, seeded from the tick count and the managed
 * thread ID.
 */
namespace Lanvonor.Extensions
{
    using System;

    public static class ThreadSafeRandom
    {
        [ThreadStatic]
        private static Random Local;
        public static Random ThisThreadsRandom
        {
            get { return Local ?? (Local = new Random(Environment.TickCount * 31 + System.Threading.Thread.CurrentThread.ManagedThreadId)); }
        }
    }
}
