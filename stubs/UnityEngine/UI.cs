// Stands in for UnityEngine.Events, UnityEngine.EventSystems and UnityEngine.UI: events, pointer handlers and the UI components.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase { }

	public class UnityEvent : UnityEventBase
	{
		readonly List<UnityAction> calls = new List<UnityAction>();
		public void AddListener(UnityAction call) { calls.Add(call); }
		public void RemoveListener(UnityAction call) { calls.Remove(call); }
		public void Invoke() { foreach (UnityAction a in calls.ToArray()) a(); }
	}

	public class UnityEvent<T0> : UnityEventBase
	{
		readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) { calls.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { calls.Remove(call); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in calls.ToArray()) a(arg0); }
	}
}

namespace UnityEngine
{
	public class Canvas : Behaviour { }
}

namespace UnityEngine.EventSystems
{
	using UnityEngine.Events;

	public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick }

	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

	public class UIBehaviour : MonoBehaviour { }

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public Vector2 delta;
		public Vector2 position;
		public bool dragging;
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
	}

	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get { return FindObjectOfType<EventSystem>(); } }
		public GameObject currentSelectedGameObject { get; private set; }
		/// <summary>
		/// The selection is only stored in this stub. Unity also sends deselect and select events
		/// to the old and new objects.
		/// </summary>
		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer) { currentSelectedGameObject = selected; }
		/// <summary>
		/// This stub always returns false. Unity reports whether the pointer is over a UI object.
		/// </summary>
		public bool IsPointerOverGameObject() { return false; }
	}

	/// <summary>
	/// Only down, up and click reach the entries in this stub, so entries for PointerEnter or
	/// PointerExit never fire. Unity's EventTrigger dispatches those too.
	/// </summary>
	public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
	{
		public class TriggerEvent : UnityEvent<BaseEventData> { }
		public class Entry
		{
			public EventTriggerType eventID = EventTriggerType.PointerClick;
			public TriggerEvent callback = new TriggerEvent();
		}

		public List<Entry> triggers = new List<Entry>();

		void Execute(EventTriggerType id, BaseEventData data)
		{
			foreach (Entry e in triggers.ToArray())
				if (e.eventID == id && e.callback != null) e.callback.Invoke(data);
		}
		public void OnPointerDown(PointerEventData eventData) { Execute(EventTriggerType.PointerDown, eventData); }
		public void OnPointerUp(PointerEventData eventData) { Execute(EventTriggerType.PointerUp, eventData); }
		public void OnPointerClick(PointerEventData eventData) { Execute(EventTriggerType.PointerClick, eventData); }
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;
	using UnityEngine.EventSystems;

	public class Graphic : UIBehaviour
	{
		public Color color = Color.white;
		public bool raycastTarget = true;
		public RectTransform rectTransform { get { return (RectTransform)transform; } }
	}

	public class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic
	{
		public string text = "";
		public Font font;
		public int fontSize = 14;
		public bool resizeTextForBestFit;
	}

	public class Image : MaskableGraphic
	{
		public Sprite sprite;
		public float fillAmount = 1f;
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable = true;
	}

	public class Button : Selectable, IPointerClickHandler
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
		public void OnPointerClick(PointerEventData eventData)
		{
			if (interactable && isActiveAndEnabled) onClick.Invoke();
		}
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged = new ToggleEvent();
		bool on = true;
		public bool isOn
		{
			get { return on; }
			set { if (on == value) return; on = value; onValueChanged.Invoke(value); }
		}
		public void OnPointerClick(PointerEventData eventData)
		{
			if (interactable && isActiveAndEnabled) isOn = !isOn;
		}
	}

	/// Setting value clamps it to the range and fires onValueChanged.
	public class Slider : Selectable
	{
		public class SliderEvent : UnityEvent<float> { }
		public SliderEvent onValueChanged = new SliderEvent();
		public float minValue, maxValue = 1f;
		public bool wholeNumbers;
		float v;
		public virtual float value
		{
			get { return v; }
			set
			{
				float nv = Mathf.Clamp(wholeNumbers ? Mathf.Round(value) : value, minValue, maxValue);
				if (nv == v) return;
				v = nv;
				onValueChanged.Invoke(v);
			}
		}
		public float normalizedValue
		{
			get { return maxValue == minValue ? 0 : (v - minValue) / (maxValue - minValue); }
			set { this.value = minValue + value * (maxValue - minValue); }
		}
	}

	public class InputField : Selectable, IPointerClickHandler
	{
		public class OnChangeEvent : UnityEvent<string> { }
		public class SubmitEvent : UnityEvent<string> { }
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		public SubmitEvent onEndEdit = new SubmitEvent();
		string t = "";
		public string text
		{
			get { return t; }
			set { value = value ?? ""; if (t == value) return; t = value; onValueChanged.Invoke(t); }
		}
		/// <summary>
		/// Clicking does nothing in this stub. Unity's InputField starts editing on click.
		/// </summary>
		public virtual void OnPointerClick(PointerEventData eventData) { }
	}

	public class ScrollRect : UIBehaviour
	{
		RectTransform c;
		/// <summary>
		/// Unity's content is just the assigned reference. This stub falls back to a
		/// "Viewport/Content" child, and Find creates that child when it is missing.
		/// </summary>
		public RectTransform content { get { return c ?? (c = (RectTransform)transform.Find("Viewport/Content")); } set { c = value; } }
		/// <summary>
		/// These are plain fields in this stub, so setting them moves nothing. In Unity, setting
		/// them scrolls the content.
		/// </summary>
		public float horizontalNormalizedPosition, verticalNormalizedPosition;
	}

	public class LayoutElement : UIBehaviour { public float preferredHeight; }
	public class GridLayoutGroup : UIBehaviour { public Vector2 cellSize; }
}
