// Stand-in for the game engine's UI components: texts, images and the selectable controls with their change events.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform), typeof(CanvasRenderer))]
	public class Graphic : Behaviour
	{
		[SerializeField] Color colorValue = Color.white;

		public virtual Color color { get { return colorValue; } set { colorValue = value; } }
		public RectTransform rectTransform { get { return transform as RectTransform ?? GetComponent<RectTransform>(); } }
	}

	public class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic
	{
		[SerializeField] string textValue = "";
		public int fontSize = 14;

		public virtual string text { get { return textValue; } set { textValue = value ?? ""; } }
	}

	public class Image : MaskableGraphic
	{
		public Sprite sprite;
	}

	public class Selectable : Behaviour
	{
		public bool interactable = true;

		/// <summary>
		/// Returns only the flag in this stub; in Unity an enclosing CanvasGroup that blocks
		/// interaction also makes it false.
		/// </summary>
		public bool IsInteractable () { return interactable; }
		protected bool IsActive () { return isActiveAndEnabled; }
	}

	public class Button : Selectable, IPointerClickHandler
	{
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		/// <summary>A click as the event system delivers it: only on an active, interactable button.</summary>
		public virtual void OnPointerClick (PointerEventData eventData)
		{
			// The stub ignores which pointer button clicked; Unity's Button reacts only to the
			// left button.
			if (IsActive() && IsInteractable()) onClick.Invoke();
		}

		internal override void OnCloned () { onClick.RemoveAllListeners(); }
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		public class ToggleEvent : UnityEvent<bool> { }

		[SerializeField] bool isOnValue;
		public ToggleEvent onValueChanged = new ToggleEvent();

		public bool isOn { get { return isOnValue; } set { if (isOnValue == value) return; isOnValue = value; onValueChanged.Invoke(value); } }

		public void SetIsOnWithoutNotify (bool value) { isOnValue = value; }

		public virtual void OnPointerClick (PointerEventData eventData)
		{
			// Any pointer button flips the toggle here, where Unity's Toggle takes only the left
			// one.
			if (IsActive() && IsInteractable()) isOn = !isOn;
		}

		internal override void OnCloned () { onValueChanged.RemoveAllListeners(); }
	}

	public class Slider : Selectable
	{
		public class SliderEvent : UnityEvent<float> { }

		[SerializeField] float minValueValue, maxValueValue = 1f, valueValue;
		public SliderEvent onValueChanged = new SliderEvent();

		public float minValue { get { return minValueValue; } set { minValueValue = value; Set(valueValue, true); } }
		public float maxValue { get { return maxValueValue; } set { maxValueValue = value; Set(valueValue, true); } }
		public virtual float value { get { return valueValue; } set { Set(value, true); } }

		public void SetValueWithoutNotify (float input) { Set(input, false); }

		void Set (float input, bool notify)
		{
			float v = Mathf.Clamp(input, minValueValue, maxValueValue);
			if (v == valueValue) return;
			valueValue = v;
			if (notify) onValueChanged.Invoke(v);
		}

		internal override void OnCloned () { onValueChanged.RemoveAllListeners(); }
	}

	public class Dropdown : Selectable
	{
		public class DropdownEvent : UnityEvent<int> { }

		public class OptionData
		{
			public string text;
			public OptionData () { }
			public OptionData (string text) { this.text = text; }
		}

		[SerializeField] int valueValue;
		public List<OptionData> options = new List<OptionData>();
		public Text captionText;
		public DropdownEvent onValueChanged = new DropdownEvent();

		public int value { get { return valueValue; } set { Set(value, true); } }

		public void SetValueWithoutNotify (int input) { Set(input, false); }

		void Set (int input, bool notify)
		{
			if (options.Count == 0) return;
			int v = Mathf.Clamp(input, 0, options.Count - 1);
			if (v == valueValue) return;
			valueValue = v;
			RefreshShownValue();
			if (notify) onValueChanged.Invoke(valueValue);
		}

		public void AddOptions (List<string> options) { foreach (string s in options) this.options.Add(new OptionData(s)); RefreshShownValue(); }

		public void AddOptions (List<OptionData> options) { this.options.AddRange(options); RefreshShownValue(); }

		public void ClearOptions () { options.Clear(); valueValue = 0; RefreshShownValue(); }

		public void RefreshShownValue ()
		{
			if (captionText != null) captionText.text = options.Count > 0 && valueValue < options.Count ? options[valueValue].text : "";
		}

		internal override void OnCloned () { onValueChanged.RemoveAllListeners(); }
	}
}
