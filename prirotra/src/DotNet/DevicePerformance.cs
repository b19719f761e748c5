/*
 * Retry count plus delay between attempts, used to configure retry loops.
 */
using System;

namespace prirotra.DotNet
{
    public struct DevicePerformance
    {
        public int RetryAttempts;

        public TimeSpan RetryAttemptDelay;
    }
}
