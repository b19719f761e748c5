/*
 * Runs action for every index from 0 up to toIndexExclusive, split into one slice per processor,
 * each on its own task, and blocks until all finish.
 */
using System;
using System.Threading.Tasks;

namespace prirotra.DotNet
{
	public static class ThreadingExtensions
	{
		/// <remarks>inferior implementation based on <see cref="Parallel.For(int, int, Action{int})"/>. also name conflicts</remarks>
		[Obsolete("use System.Threading.Tasks.Parallel")]
		public static void ParallelFor(int toIndexExclusive, Action<int> action)
		{
			Task[] tasks = new Task[Environment.ProcessorCount];
			// 10 indices on 4 processors give slices of 3: 0-2, 3-5, 6-8 and 9. The +1 ensures
			// full coverage, and later slices may be empty.
			int sliceSize = toIndexExclusive / tasks.Length + 1;
			for (int i = 0; i < tasks.Length; i++)
			{
				int sliceStart = sliceSize * i;
				tasks[i] = Task.Run(
					() =>
					{
						for (int index = sliceStart, limit = Math.Min(toIndexExclusive, sliceStart + sliceSize); index < limit; index++)
							action(index);
					});
			}
			Task.WaitAll(tasks);
		}
	}
}
