// Stand-in for the phone's main (UI) thread: one thread runs everything posted to its SynchronizationContext, in order.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace DeviceStandIn
{
	public sealed class MainLoop : SynchronizationContext
	{
		readonly BlockingCollection<(SendOrPostCallback callback, object state)> queue = new BlockingCollection<(SendOrPostCallback, object)>();
		readonly Stopwatch sinceWork = Stopwatch.StartNew();
		readonly Thread thread;
		int pending;

		/// <summary>
		/// Runs on the main thread after each piece of work (the platform's renderer pass).
		/// </summary>
		public Action AfterEach;

		public MainLoop()
		{
			thread = new Thread(Run) { IsBackground = true, Name = "main" };
			thread.Start();
		}

		public override void Post(SendOrPostCallback callback, object state)
		{
			Interlocked.Increment(ref pending);
			queue.Add((callback, state));
		}

		public override void Send(SendOrPostCallback callback, object state)
		{
			if (Thread.CurrentThread == thread)
			{
				callback(state);
				return;
			}
			Exception error = null;
			using (var done = new ManualResetEventSlim())
			{
				Post(_ =>
				{
					try { callback(state); }
					catch (Exception ex) { error = ex; }
					finally { done.Set(); }
				}, null);
				done.Wait();
			}
			if (error != null)
				ExceptionDispatchInfo.Capture(error).Throw();
		}

		public override SynchronizationContext CreateCopy() => this;

		public T Invoke<T>(Func<T> func)
		{
			T result = default;
			Send(_ => result = func(), null);
			return result;
		}

		/// <summary>
		/// Waits until nothing has run for quietMs (timers and replies may keep it busy: at most maxMs); false when it never went quiet.
		/// </summary>
		public bool WaitIdle(int quietMs = 300, int maxMs = 5000)
		{
			var waited = Stopwatch.StartNew();
			while (waited.ElapsedMilliseconds < maxMs)
			{
				if (Volatile.Read(ref pending) == 0 && sinceWork.ElapsedMilliseconds >= quietMs)
					return true;
				Thread.Sleep(10);
			}
			return false;
		}

		void Run()
		{
			SetSynchronizationContext(this);
			foreach (var (callback, state) in queue.GetConsumingEnumerable())
			{
				Run(() => callback(state));
				Run(AfterEach);
				sinceWork.Restart();
				Interlocked.Decrement(ref pending);
			}
		}

		static void Run(Action action)
		{
			try
			{
				action?.Invoke();
			}
			catch (Exception ex)
			{
				Console.Error.WriteLine("Unhandled exception on the main thread: " + ex);
			}
		}
	}
}
