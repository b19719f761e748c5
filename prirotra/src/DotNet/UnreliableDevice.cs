using prirotra.DotNet;
using System;
using System.Threading.Tasks;
using static prirotra.DotNet.Abbreviations;

namespace prirotra.DotNet
{
	public static class UnreliableDevice
	{
		/// <remarks>Please don't wrap this in something else to handle exceptions. The action must return a <see cref="Task"/>: the commencement of the action may be done synchronously and thus aggregate all the exceptions</remarks>
		public static async Task TryMultipleTimes(Func<Task> action, DevicePerformance devicePerformance, string debugName = "action")
		{
			// Each failure is traced and followed by a delay, including after the last attempt.
			// With RetryAttempts 0 it throws at once without running the action.
			for (int i = 0; i < devicePerformance.RetryAttempts; i++)
			{
				try
				{
					System.Diagnostics.Trace.TraceInformation($"starting {debugName}");
					// Exceptions thrown synchronously while starting the action are caught here as
					// well, because the action itself is awaited inside the try.
					await action();
					System.Diagnostics.Trace.TraceInformation($"{debugName} succeeded");
					return;
				}
				catch (Exception ex)
				{ ex.TraceError(flush: false); }
				System.Diagnostics.Trace.TraceInformation($"{debugName} failed. retrying ...");
				await Task.Delay(devicePerformance.RetryAttemptDelay);
			}
			// Thrown after all attempts fail; the individual exceptions are only traced.
			throw new TimeoutException("exceeded maximum number of tries");
		}

		/// <summary>
		/// Http waits up to 3 × 5 s = 15 s in total, Filesystem up to 10 × 0.5 s = 5 s.
		/// </summary>
		public static readonly DevicePerformance Http = new() { RetryAttempts = 3, RetryAttemptDelay = TimeSpan.FromSeconds(5), };
		public static readonly DevicePerformance Filesystem = new() { RetryAttempts = 10, RetryAttemptDelay = TimeSpan.FromSeconds(0.5), };
	}
}
