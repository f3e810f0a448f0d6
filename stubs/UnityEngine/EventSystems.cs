// Stand-in for the game engine's event system: the current input module's selection and the pointer handler interfaces.
using System.Linq;

namespace UnityEngine.EventSystems
{
	public class EventSystem : Behaviour
	{
		static int enableCount;
		int enabledAt;
		GameObject selected;

		/// <summary>The most recently enabled live EventSystem; null while none is enabled (UI input is then off).</summary>
		public static EventSystem current
		{
			// This stub gives current no setter; in Unity it can also be assigned.
			get
			{
				return Engine.components.OfType<EventSystem>().Where(e => !e.destroyed && e.isActiveAndEnabled)
					.OrderByDescending(e => e.enabledAt).FirstOrDefault();
			}
		}

		public GameObject currentSelectedGameObject { get { return selected; } }

		/// <summary>
		/// Only the field changes here; Unity's SetSelectedGameObject also sends deselect and
		/// select events to the old and new objects.
		/// </summary>
		public void SetSelectedGameObject (GameObject selected) { this.selected = selected; }

		internal override void OnEngineEnable () { enabledAt = ++enableCount; }

		internal override void OnCloned () { selected = null; }
	}

	public class BaseEventData
	{
		public BaseEventData (EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public Vector2 position;
		public Camera pressEventCamera { get; set; }

		public PointerEventData (EventSystem eventSystem) : base(eventSystem) { }
	}

	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown (PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp (PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick (PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag (PointerEventData eventData); }

	public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick }

	/// <summary>Calls the entries wired for a pointer event on its object (pointer down and up).</summary>
	public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
	{
		public class TriggerEvent : UnityEngine.Events.UnityEvent<BaseEventData> { }

		public class Entry
		{
			public EventTriggerType eventID;
			public TriggerEvent callback = new TriggerEvent();
		}

		public System.Collections.Generic.List<Entry> triggers = new System.Collections.Generic.List<Entry>();

		void Execute (EventTriggerType id, BaseEventData data) { foreach (Entry e in triggers) if (e.eventID == id) e.callback.Invoke(data); }

		public virtual void OnPointerDown (PointerEventData eventData) { Execute(EventTriggerType.PointerDown, eventData); }
		public virtual void OnPointerUp (PointerEventData eventData) { Execute(EventTriggerType.PointerUp, eventData); }
	}
}
