/*
 * Provides a Random per thread; the older shared SingletonBase wrapper is marked obsolete.
 */
using System;

namespace prirotra.DotNet
{
    [Obsolete("should be one instance for each thread, use RandomExtensions")]
    public class RandomSingleton : SingletonBase<Random>
    {
        public RandomSingleton()
        {

        }
    }

    public static class RandomExtensions
    {
        /// <summary>
        /// ThreadStatic fields get no per-thread initializer, so Instance creates each thread's
        /// Random lazily on first use.
        /// </summary>
        [ThreadStatic]
        private static Random _Instance;
        public static Random Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new Random();
                return _Instance;
            }
        }
    }
}
