// Stand-in for Unity's UI and events: Image, Text, Button, Slider and CanvasGroup keep their state;
// a UnityEvent holds persistent calls (target, method name, optional argument).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
	public class CanvasGroup : Behaviour
	{
		public float alpha = 1.0f;
		public bool interactable = true;
	}
}

namespace UnityEngine.Events
{
	[Serializable]
	public class PersistentCall
	{
		public Object target;
		public string methodName;
		/// <summary>A fixed argument; when null, a one-parameter method gets the event's own value.</summary>
		public object argument;
	}

	public class UnityEventBase
	{
		public List<PersistentCall> persistentCalls = new List<PersistentCall>();

		/// <summary>The scene's call: a listener set in the editor.</summary>
		public void AddPersistentListener(Object target, string methodName, object argument = null)
		{
			persistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });
		}

		protected void InvokePersistent(object value)
		{
			foreach (PersistentCall call in persistentCalls.ToArray())
			{
				if (call.target == null)
					continue;
				if (call.target is MonoBehaviour mb)
					Engine.Call(mb, call.methodName, call.argument ?? value);
				else if (call.target is GameObject go && call.methodName == "SetActive")
					go.SetActive((bool)call.argument);
			}
		}
	}

	public class UnityEvent : UnityEventBase
	{
		public void Invoke() { InvokePersistent(null); }
	}

	public class UnityEvent<T> : UnityEventBase
	{
		public void Invoke(T value) { InvokePersistent(value); }
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
	}

	public class Image : Graphic
	{
		[SerializeField] float fillAmount_ = 1.0f;
		/// <summary>Kept within 0 and 1, as in Unity.</summary>
		public float fillAmount { get { return fillAmount_; } set { fillAmount_ = Mathf.Clamp01(value); } }
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Selectable : Behaviour
	{
		public bool interactable = true;
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class Slider : Selectable
	{
		public class SliderEvent : UnityEvent<float> { }
		public SliderEvent onValueChanged = new SliderEvent();
		public float minValue = 0.0f;
		public float maxValue = 1.0f;
		[SerializeField] float value_;

		public float value
		{
			get { return value_; }
			set
			{
				float v = Mathf.Clamp(value, minValue, maxValue);
				if (v == value_)
					return;
				value_ = v;
				onValueChanged.Invoke(v);
			}
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager { }
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : Behaviour { }
}
