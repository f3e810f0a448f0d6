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
			get
			{
				return Engine.components.OfType<EventSystem>().Where(e => !e.destroyed && e.isActiveAndEnabled)
					.OrderByDescending(e => e.enabledAt).FirstOrDefault();
			}
		}

		public GameObject currentSelectedGameObject { get { return selected; } }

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
}
