// Stand-in for the Loom multi-threading plug-in (Frankfort.Threading, renamed Garvavik.Threading in this game): ThreadPoolScheduler, which runs a workload over worker threads, written from the game's callers; compiled into the game's assembly.
using System;
using System.Threading;
using Garvavik.Threading.Internal;
using UnityEngine;

namespace Garvavik.Threading
{
	// runs one workload at a time over worker threads (made by Loom.CreateThreadPoolScheduler, used by Loom.StartMultithreadedWorkloadExecution)
	public class ThreadPoolScheduler : MonoBehaviour
	{
		// one workload's run: how many shares are left, whether it was aborted or is done
		sealed class Run
		{
			internal int remaining;
			internal volatile bool aborted;
			internal volatile bool finished;
		}

		volatile Run current;

		// true while a workload runs (until its onComplete has run on the main thread)
		public bool isBusy
		{
			get
			{
				Run run = current;
				return run != null && !run.finished && !run.aborted;
			}
		}

		// stops the running workload: its threads stop before their next item and no callback of it runs any more
		public void AbortASyncThreads()
		{
			Run run = current;
			if (run != null) run.aborted = true;
			current = null;
		}

		void OnDestroy()
		{
			AbortASyncThreads();
		}

		internal void Execute<T>(ThreadWorkloadExecutorIndexed<T> executor, T[] workload, MultithreadedWorkloadComplete<T> onComplete,
			MultithreadedWorkloadPackageComplete<T> onPackageExecuted, int maxThreads)
		{
			if (isBusy)
			{
				Debug.LogError("ThreadPoolScheduler " + name + " is busy: the new workload is not started.");
				return;
			}

			int threads = maxThreads > 0 ? maxThreads : Environment.ProcessorCount;
			threads = Mathf.Max(1, Mathf.Min(threads, workload.Length));
			Run run = new Run();
			run.remaining = threads;
			current = run;

			if (workload.Length == 0)
			{
				Complete(run, workload, onComplete);
				return;
			}

			int share = workload.Length / threads;
			int extra = workload.Length % threads;
			int first = 0;
			for (int t = 0; t < threads; t++)
			{
				int count = share + (t < extra ? 1 : 0);
				int start = first;
				int last = first + count - 1;
				first += count;
				Loom.StartWorker(() => ExecuteShare(run, executor, workload, start, last, onComplete, onPackageExecuted),
					System.Threading.ThreadPriority.Normal, true, "Loom ThreadPoolScheduler " + t);
			}
		}

		void ExecuteShare<T>(Run run, ThreadWorkloadExecutorIndexed<T> executor, T[] workload, int start, int last,
			MultithreadedWorkloadComplete<T> onComplete, MultithreadedWorkloadPackageComplete<T> onPackageExecuted)
		{
			for (int i = start; i <= last && !run.aborted; i++)
			{
				try
				{
					executor(workload[i], i);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
			if (run.aborted) return;
			if (onPackageExecuted != null)
			{
				Loom.DispatchToMainThread(() => { if (!run.aborted) onPackageExecuted(workload, start, last); }, false);
			}
			if (Interlocked.Decrement(ref run.remaining) == 0) Complete(run, workload, onComplete);
		}

		static void Complete<T>(Run run, T[] workload, MultithreadedWorkloadComplete<T> onComplete)
		{
			if (onComplete == null)
			{
				run.finished = true;
				return;
			}
			Loom.DispatchToMainThread(() =>
			{
				if (run.aborted) return;
				try
				{
					onComplete(workload);
				}
				finally
				{
					run.finished = true;
				}
			}, false);
		}
	}
}
