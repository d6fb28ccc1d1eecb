using System;
using System.Threading;
using System.Collections.Generic;
using Seltenix.StarGate.StarGatePrivate;

namespace Seltenix.StarGate.SDK
{
	/// <summary>
	/// Defines a way to call a delegate asynchronously.
	/// </summary>
	public delegate void CallFunction();
	/// <summary>
	/// Wrapper class that indicates the execution thread and wraps the output results.
	/// </summary>
	/// <typeparam name="T">The type of the out results.</typeparam>
	public class AsyncOutput<T> {
		private Thread execution;
		private T outputData;
		/// <summary>
		/// Gets or sets the execution thread.
		/// </summary>
		/// <value>The execution thread.</value>
		public Thread Execution {
			get { return execution; }
			set { execution = value; }
		}
		/// <summary>
		/// Gets or sets the output results.
		/// </summary>
		/// <value>The output results.</value>
		public T OutputData {
			get { return outputData; }
			set { outputData = value; }
		}
	}
	/// <summary>
	/// Entry point to excute asynchronous methods.
	/// </summary>
	public static class Asynchronous {
		/// <summary>
		/// Executes asynchronously the method supplied by delegate and wraps the results.
		/// </summary>
		/// <param name="toExecute">The delegate.</param>
		/// <param name="isSingleton">if set to <c>true</c> [is singleton].</param>
		/// <param name="toReturn">The return results.</param>
		/// <returns>The thread.</returns>
		public static Thread Exec(CallFunction toExecute, bool isSingleton, 
                                  AsyncOutput<WebServiceReturnValue> toReturn) {
			// A new Thread is a foreground thread by default, so the process stays alive until the
			// delegate returns.
			Thread toReturnThread = new Thread(new ParameterizedThreadStart(_ExecHelper));
			ExecArgs args = new ExecArgs();
			args.toExecute = toExecute;
			args.toReturn = toReturn;
			args.isSingleton = isSingleton;
			// The thread is already running when it is returned, so toReturn may be written at any
			// time. Join the thread before reading OutputData.
			toReturnThread.Start(args);
			return toReturnThread;
		}

		/// <summary>
		/// Helper method to invoke asynchronously the method supplied by delegate
		/// and store the result of calling in WebServiceReturnValue if an exception occurs.
		/// </summary>
		/// <param name="execArgs">The delegate and WebServiceReturnValue.</param>
		private static void _ExecHelper(object execArgs) {
			ExecArgs args = (ExecArgs)execArgs;
			CallFunction toExecute = args.toExecute;
			bool isSingleton = args.isSingleton;
			object objectToLock = null;
			object objectToAddInDictLock = null;
			bool wasLockTaken=false;
			if (isSingleton) {
				// The key is the delegate's MethodInfo, not the delegate instance. Every call that
				// wraps the same method shares one lock, whatever its target or captured
				// variables.
				objectToLock = toExecute.Method;
				// Dictionary is not thread-safe, so lookups and inserts happen under _locks.
				// Entries are never removed.
				lock (_locks) {
					if (_locks.TryGetValue(objectToLock, out objectToAddInDictLock) == false) {
						objectToAddInDictLock = new object();
						_locks.Add(objectToLock, objectToAddInDictLock);
					}
				}
			}
			
			try {
				if (isSingleton) {
					// A zero timeout means an overlapping call fails at once instead of waiting
					// for the running one.
					if (Monitor.TryEnter(objectToAddInDictLock, 0) == false) {
						throw new ApplicationException("this method is already running.  multi calls are unsupported.");
					}
					// This is set only after the monitor is entered, so finally never exits a
					// monitor this thread does not own. Doing that would throw
					// SynchronizationLockException.
					wasLockTaken = true;
				}
				toExecute();
			}
			catch (Exception ex) {
				// No exception leaves this thread, since an unhandled one would end the process. A
				// result the delegate already set is kept, but its ErrorLevel is overwritten.
				if (args.toReturn.OutputData == null) {
					args.toReturn.OutputData = new WebServiceReturnValue();
				}
				args.toReturn.OutputData.ErrorLevel = WebServiceErrorLevel.ClientException;
				args.toReturn.OutputData.thrownException = ex;
			}
			finally {
				if (isSingleton) {
					if (wasLockTaken) {
						Monitor.Exit(objectToAddInDictLock);
					}
				}
			}
			
		}
		private class ExecArgs {
			public CallFunction toExecute;
			public AsyncOutput<WebServiceReturnValue> toReturn;
			public bool isSingleton;
		}
		/// <summary>
		/// Static and shared by all threads. It grows by one entry for each distinct method run as
		/// a singleton.
		/// </summary>
		private static Dictionary<Object, Object> _locks= new Dictionary<Object, Object>();
	}
}
