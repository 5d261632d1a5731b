// Stand-in for the SDK's asynchronizer (AsynchronizerLibrary.ctrlAsynchronizer): a small working
// replacement that runs one method at a time on a worker thread and reports its end through events
// raised on that worker thread.
using System;
using System.Reflection;
using System.Threading;

namespace AsynchronizerLibrary
{
	public class ctrlAsynchronizer
	{
		public delegate void OnExecutionCompletedEventHandler(object oState);
		public delegate void OnErrorEventHandler(string oMsg);
		public delegate void OnExecutionFinishedEventHandler(object oResult, object oState);

		public event OnExecutionCompletedEventHandler OnExecutionCompleted;
		public event OnErrorEventHandler OnError;
		public event OnExecutionFinishedEventHandler OnExecutionFinished;

		private readonly object m_Lock = new object();
		private bool m_bStopped = false;
		// Raised from a start of this generation only: StopManager begins a new one.
		private int m_iGeneration = 0;

		/// <summary>
		/// Runs method with args on a worker thread. When it returns, OnExecutionFinished(result,
		/// state) and then OnExecutionCompleted(state) are raised; when it throws, OnError.
		/// Returns false once stopped.
		/// </summary>
		public bool StartAsyncMethod(Delegate method, object[] args, object state, string name)
		{
			int iGeneration;
			lock (m_Lock)
			{
				if (m_bStopped || method == null)
				{
					return false;
				}
				iGeneration = m_iGeneration;
			}
			Thread worker = new Thread(delegate()
			{
				object oResult;
				try
				{
					oResult = method.DynamicInvoke(args);
				}
				catch (TargetInvocationException e)
				{
					if (IsCurrent(iGeneration) && OnError != null)
					{
						OnError(e.InnerException.Message);
					}
					return;
				}
				if (IsCurrent(iGeneration) && OnExecutionFinished != null)
				{
					OnExecutionFinished(oResult, state);
				}
				if (IsCurrent(iGeneration) && OnExecutionCompleted != null)
				{
					OnExecutionCompleted(state);
				}
			});
			worker.Name = name;
			worker.IsBackground = true;
			worker.Start();
			return true;
		}

		public void StopManager()
		{
			lock (m_Lock)
			{
				m_bStopped = true;
				m_iGeneration++;
			}
		}

		public void ResetManager()
		{
			lock (m_Lock)
			{
				m_bStopped = false;
			}
		}

		private bool IsCurrent(int iGeneration)
		{
			lock (m_Lock)
			{
				return !m_bStopped && iGeneration == m_iGeneration;
			}
		}
	}
}
