// Stand-in for Stan's Assets common core (UnionAssets.FLE events): written from the project's callers.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnionAssets.FLE
{
	public delegate void EventHandlerFunction();
	public delegate void DataEventHandlerFunction(CEvent e);

	public class CEvent
	{
		public string name;
		public object data;

		public CEvent(string name, object data)
		{
			this.name = name;
			this.data = data;
		}
	}

	public class EventDispatcher : MonoBehaviour
	{
		private Dictionary<string, List<Delegate>> listeners = new Dictionary<string, List<Delegate>>();

		public void addEventListener(string eventName, EventHandlerFunction handler) { Add(eventName, handler); }
		public void addEventListener(string eventName, DataEventHandlerFunction handler) { Add(eventName, handler); }
		public void removeEventListener(string eventName, EventHandlerFunction handler) { Remove(eventName, handler); }
		public void removeEventListener(string eventName, DataEventHandlerFunction handler) { Remove(eventName, handler); }

		private void Add(string eventName, Delegate handler)
		{
			List<Delegate> list;
			if(!listeners.TryGetValue(eventName, out list))
			{
				list = new List<Delegate>();
				listeners.Add(eventName, list);
			}
			list.Add(handler);
		}

		private void Remove(string eventName, Delegate handler)
		{
			List<Delegate> list;
			if(listeners.TryGetValue(eventName, out list))
				list.Remove(handler);
		}

		public void dispatch(string eventName, object data = null)
		{
			List<Delegate> list;
			if(!listeners.TryGetValue(eventName, out list))
				return;

			foreach(Delegate handler in list.ToArray())
			{
				if(handler is EventHandlerFunction)
					((EventHandlerFunction)handler)();
				else
					((DataEventHandlerFunction)handler)(new CEvent(eventName, data));
			}
		}
	}
}
