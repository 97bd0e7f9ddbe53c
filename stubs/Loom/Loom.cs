// Stand-in for the Loom multi-threading plug-in (Frankfort.Threading, renamed Garvavik.Threading in this game): worker threads and dispatch back to the main thread, written from the game's callers; compiled into the game's assembly.
using System;
using System.Collections.Generic;
using System.Threading;
using Garvavik.Threading;
using Garvavik.Threading.Internal;
using UnityEngine;

// The main thread is the thread that plays the frames. Calls dispatched to it from a worker wait in a queue that
// Loom.MainThreadDispatcher (a hidden DontDestroyOnLoad object, made by the first Loom call on the main thread)
// runs in its Update. Exceptions in dispatched calls and in workers are always caught and logged ("safe mode").
public static class Loom
{
	static readonly object queueLock = new object();
	static List<DispatchedCall> queue = new List<DispatchedCall>();
	static MainThreadDispatcher dispatcher;
	static ThreadPoolScheduler defaultScheduler;
	static volatile Thread mainThread;
	// goes up when the dispatcher goes away: calls dispatched by workers started before are dropped
	static volatile int generation;

	[ThreadStatic] static bool isWorker;
	[ThreadStatic] static int workerGeneration;

	// one call waiting for the main thread
	sealed class DispatchedCall
	{
		readonly ThreadDispatchDelegateReturn call;
		readonly ManualResetEventSlim done;
		internal object result;

		internal DispatchedCall(ThreadDispatchDelegateReturn call, bool waited)
		{
			this.call = call;
			if (waited) done = new ManualResetEventSlim(false);
		}

		internal void Run()
		{
			try
			{
				result = call();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			finally
			{
				Release();
			}
		}

		internal void Release()
		{
			if (done != null) done.Set();
		}

		internal object Wait()
		{
			Thread current = Thread.CurrentThread;
			bool wasBackground = current.IsBackground;
			// a worker blocked on the main thread never keeps the process alive
			current.IsBackground = true;
			try
			{
				done.Wait();
			}
			finally
			{
				current.IsBackground = wasBackground;
			}
			return result;
		}
	}

	// runs the queued calls each frame, on the main thread
	public sealed class MainThreadDispatcher : MonoBehaviour
	{
		void Awake()
		{
			mainThread = Thread.CurrentThread;
		}

		void Update()
		{
			mainThread = Thread.CurrentThread;
			RunQueued();
		}

		void OnDestroy()
		{
			if (dispatcher != this) return;
			dispatcher = null;
			mainThread = null;
			generation++;
			DropQueued();
		}
	}

	public static bool CheckIfMainThread()
	{
		if (isWorker) return false;
		Thread main = mainThread;
		return main == null || main == Thread.CurrentThread;
	}

	// a scheduler for StartMultithreadedWorkloadExecution, on a GameObject of its own
	public static ThreadPoolScheduler CreateThreadPoolScheduler()
	{
		EnsureDispatcher();
		GameObject go = new GameObject("ThreadPoolScheduler");
		return go.AddComponent<ThreadPoolScheduler>();
	}

	// runs the call on the main thread: at once when called there, else in the main thread's next Update (the worker waits for it when waitForExecution)
	public static void DispatchToMainThread(ThreadDispatchDelegate dispatchCall, bool waitForExecution = false, bool safeMode = true)
	{
		// safeMode is ignored in this stub: the call always runs inside a catch that logs the
		// exception. In the Loom plug-in, safeMode chooses whether dispatched calls are wrapped in
		// such a catch.
		if (dispatchCall == null) return;
		Dispatch(() => { dispatchCall(); return null; }, waitForExecution);
	}

	// as DispatchToMainThread, and gives the call's result (null when not waiting for it)
	public static object DispatchToMainThreadReturn(ThreadDispatchDelegateReturn dispatchCall, bool waitForExecution = true, bool safeMode = true)
	{
		if (dispatchCall == null) return null;
		return Dispatch(dispatchCall, waitForExecution);
	}

	public static Thread StartSingleThread(ThreadDispatchDelegate targetMethod, System.Threading.ThreadPriority priority, bool autoStartThread)
	{
		return StartWorker(() => targetMethod(), priority, autoStartThread, "Loom single thread");
	}

	public static Thread StartSingleThread(ThreadDispatchDelegateArg targetMethod, object argument, System.Threading.ThreadPriority priority, bool autoStartThread)
	{
		return StartWorker(() => targetMethod(argument), priority, autoStartThread, "Loom single thread");
	}

	// runs workloadExecutor(workload[i], i) for every item, spread over maxThreads worker threads (-1: one per processor);
	// the scheduler is busy until all are done; onPackageExecuted (per thread's share) and onComplete run on the main thread
	public static void StartMultithreadedWorkloadExecution<T>(ThreadWorkloadExecutorIndexed<T> workloadExecutor, T[] workload,
		MultithreadedWorkloadComplete<T> onComplete, MultithreadedWorkloadPackageComplete<T> onPackageExecuted,
		int maxThreads, ThreadPoolScheduler scheduler, bool safeMode)
	{
		if (workloadExecutor == null || workload == null)
		{
			Debug.LogError("Loom: StartMultithreadedWorkloadExecution needs an executor and a workload.");
			return;
		}
		if (scheduler == null)
		{
			if (defaultScheduler == null) defaultScheduler = CreateThreadPoolScheduler();
			scheduler = defaultScheduler;
		}
		EnsureDispatcher();
		scheduler.Execute(workloadExecutor, workload, onComplete, onPackageExecuted, maxThreads);
	}

	// a thread that runs the work, its exceptions logged; a foreground thread, so its ThreadState reads Running while it works
	internal static Thread StartWorker(Action work, System.Threading.ThreadPriority priority, bool autoStart, string name)
	{
		EnsureDispatcher();
		int startGeneration = generation;
		Thread thread = new Thread(() =>
		{
			isWorker = true;
			workerGeneration = startGeneration;
			try
			{
				work();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		});
		thread.Name = name;
		thread.IsBackground = false;
		try
		{
			thread.Priority = priority;
		}
		catch (Exception)
		{
			// priorities are not available on every system
		}
		if (autoStart) thread.Start();
		return thread;
	}

	static object Dispatch(ThreadDispatchDelegateReturn call, bool waitForExecution)
	{
		if (CheckIfMainThread())
		{
			DispatchedCall now = new DispatchedCall(call, false);
			now.Run();
			return now.result;
		}

		DispatchedCall queued = new DispatchedCall(call, waitForExecution);
		lock (queueLock)
		{
			if (isWorker && workerGeneration != generation)
			{
				// the main thread this worker was started for has been reset: nothing runs its calls any more
				return null;
			}
			queue.Add(queued);
		}
		return waitForExecution ? queued.Wait() : null;
	}

	// on the main thread: the hidden object whose Update runs the queue
	static void EnsureDispatcher()
	{
		if (isWorker) return;
		if (dispatcher == null)
		{
			GameObject go = new GameObject("Loom");
			UnityEngine.Object.DontDestroyOnLoad(go);
			dispatcher = go.AddComponent<MainThreadDispatcher>();
		}
		mainThread = Thread.CurrentThread;
	}

	static void RunQueued()
	{
		List<DispatchedCall> calls;
		lock (queueLock)
		{
			if (queue.Count == 0) return;
			calls = queue;
			queue = new List<DispatchedCall>();
		}
		foreach (DispatchedCall call in calls) call.Run();
	}

	static void DropQueued()
	{
		List<DispatchedCall> calls;
		lock (queueLock)
		{
			calls = queue;
			queue = new List<DispatchedCall>();
		}
		if (calls.Count > 0) Debug.LogWarning("Loom: " + calls.Count + " call(s) for the main thread dropped, the dispatcher is gone.");
		foreach (DispatchedCall call in calls) call.Release();
	}
}
