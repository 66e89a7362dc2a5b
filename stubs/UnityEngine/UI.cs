// Stand-in for the game engine's UI (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems)
// and for the TextMeshPro plug-in (TMPro): plain components that hold what the scripts set.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase { }

	public class UnityEvent : UnityEventBase
	{
		private readonly List<UnityAction> listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) { listeners.Add(call); }

		public void Invoke()
		{
			foreach (UnityAction a in listeners.ToArray())
				a();
		}
	}

	public class UnityEvent<T0> : UnityEventBase
	{
		private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) { listeners.Add(call); }

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> a in listeners.ToArray())
				a(arg0);
		}
	}
}

namespace UnityEngine.EventSystems
{
	public class BaseEventData { }

	public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick }

	public class EventTrigger : Behaviour
	{
		public class TriggerEvent : Events.UnityEvent<BaseEventData> { }

		public class Entry
		{
			public EventTriggerType eventID;
			public TriggerEvent callback = new TriggerEvent();
		}

		public List<Entry> triggers { get; set; } = new List<Entry>();
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color { get; set; } = Color.white;
		public bool raycastTarget { get; set; } = true;
	}

	public class Text : Graphic
	{
		public string text { get; set; } = string.Empty;
		public int fontSize { get; set; } = 14;
	}

	public class Image : Graphic
	{
		public Sprite sprite { get; set; }
	}

	public class Selectable : Behaviour
	{
		public bool interactable { get; set; } = true;
		public Image image { get { return GetComponent<Image>(); } }
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : Events.UnityEvent { }

		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
	}

	public class Slider : Selectable
	{
		public float value { get; set; }
	}

	public class InputField : Selectable
	{
		public string text { get; set; } = string.Empty;
	}

	public class ScrollRect : Behaviour
	{
		public Vector2 velocity { get; set; }
		/// <summary>
		/// Setting this only stores the number in this stub; in Unity it also moves the scroll
		/// view's content to that position.
		/// </summary>
		public float verticalNormalizedPosition { get; set; } = 1;
	}

	public static class LayoutRebuilder
	{
		/// <summary>
		/// The body is empty in this stub, so no layout is recomputed, unlike Unity, which rebuilds
		/// the layout under the given RectTransform at once.
		/// </summary>
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
	}
}

namespace TMPro
{
	public class TextMeshProUGUI : UnityEngine.UI.Graphic
	{
		public string text { get; set; } = string.Empty;
	}
}
