/*
 * Collects actions from any thread and runs them on the editor update loop. GetEnqueuer hooks
 * Update into EditorApplication.update and returns an enqueue function guarded by a lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEditor;

namespace VelveRia
{
	public static class EditorMainThreadDispatcher
	{
		private static readonly Queue<Action> _queue = new();
		
		private static void Update()
		{
			while (true)
			{
				Action action;
				// The lock covers only the dequeue, so an action can enqueue more work while
				// running; the loop keeps going until the queue is empty.
				lock (_queue)
				{
					if (!_queue.Any()) return;
					action = _queue.Dequeue();
				}
				action?.Invoke();
			}
		}

		public static Action<Action> GetEnqueuer()
		{
			// Add the Update while ensuring we're the only one in there
			EditorApplication.update -= Update;
			EditorApplication.update += Update;
			return action =>
			{
				lock (_queue)
				{
					_queue.Enqueue(action);
				}
			};
		}
	}
}
