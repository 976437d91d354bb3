/*
 * Listens on named system semaphores and runs a registered handler each time another process
 * releases one. Start calls the subclass's CreateSemaphores, which registers name and handler
 * pairs through CreateSemaphore. If that succeeds, Start launches a below-normal-priority thread
 * that polls every semaphore with a 100 ms wait, runs the handlers of those that were signalled,
 * then sleeps 100 ms. Stop clears the flag, and the loop closes all semaphores when it next checks
 * it. SendSignal is the sending side: it opens an existing semaphore by name and releases it once.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System;
using System.Threading;
using Mars.Common.Logging;

namespace Mars.inPhoto.Core.Messaging.Twain
{
	public abstract class SignalListenerBase
	{
		/// <summary>
		/// Volatile so that the listener thread sees a Stop call made from another thread.
		/// </summary>
		volatile bool isListening;
		readonly string threadName;

		[DebuggerDisplay("Signal: {Name}")]
		class SignalInfo
        {
        	public string Name { get; set; }
			public Semaphore Semaphore { get; set; }
			public Action Handler { get; set; }
		}

		readonly List<SignalInfo> signals = new List<SignalInfo>();

        protected SignalListenerBase(string threadName)
        {
        	this.threadName = threadName;
        }

        /// <summary>
        /// Returns false when no semaphore of that name exists. A semaphore already at its maximum
        /// count of 1 is treated as sent, so several sends before the listener wakes lead to one
        /// handler call.
        /// </summary>
        public bool SendSignal(string semaphoreName)
        {
            Semaphore semaphore = null;
            try
            {
            	semaphore = Semaphore.OpenExisting(semaphoreName);
				semaphore.Release();
            	semaphore.Close();
            	Log.DebugFormat("'{0}' signal have been sent", semaphoreName);
                return true;
            }
            catch (WaitHandleCannotBeOpenedException)
            {
                return false;
            }
            catch (SemaphoreFullException)
            {
                semaphore.Close();
                return true;
            }            
        }

		void CloseSemaphores()
		{
			foreach (var item in signals)
			{
				item.Semaphore.Close();
			}
		}

		/// <summary>
		/// The semaphore starts unsignalled, with a maximum count of 1. If creation fails, every
		/// semaphore registered so far is closed and false is returned, which makes Start give up.
		/// </summary>
		protected bool CreateSemaphore(string name, Action handler)
		{
			Semaphore semaphore;
			try
			{
				semaphore = new Semaphore(0, 1, name);
			}
			catch (WaitHandleCannotBeOpenedException)
			{
				CloseSemaphores();
				return false;
			}
			catch (Exception exc)
			{
				Log.Error(exc.ToString());
				CloseSemaphores();
				return false;
			}

			var info = new SignalInfo
			           	{
							Name = name,
			           		Semaphore = semaphore,
							Handler = handler
			           	};

			signals.Add(info);
			return true;
		}

		protected abstract bool CreateSemaphores();

		void SignalListenerProcess()
		{
			// With nothing registered, the thread ends at once, without logging or closing
			// anything.
			if (!signals.Any())
				return;

			Log.InfoFormat("Signals listener '{0}' started", threadName);
			while (isListening)
			{
				// Each successful WaitOne consumes that signal. ToArray runs all the waits before
				// any handler is called, so one pass can spend up to 100 ms on each idle
				// semaphore.
				var activatedSignals = signals
					.Where(x => x.Semaphore.WaitOne(100, false))
					.ToArray();

				foreach (var info in activatedSignals)
				{
					Log.DebugFormat("'{0}' signal have been received", info.Name);
					// Handlers run on the listener thread, one after another.
					info.Handler.Invoke();
				}

				Thread.Sleep(100);
			}

			CloseSemaphores();
		}

        public void Start()
        {
        	if (!CreateSemaphores()) return;

        	isListening = true;
            var th = new Thread(SignalListenerProcess)
                     	{
                     		Name = threadName,
                     		Priority = ThreadPriority.BelowNormal
                     	};

            th.Start();
        }

        public void Stop()
        {
            isListening = false;
        }
	}
}
