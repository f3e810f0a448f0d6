// Helpers that build scene objects and prefabs in code, as the engine's editor would have laid them out.
using System;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Player
{
	/// <summary>
	/// Each helper returns the object or component it made, so scene code can chain calls such as
	/// Obj(...).Add&lt;T&gt;(...).Hidden().
	/// </summary>
	public static class Build
	{
		public static GameObject Obj (string name, Transform parent = null, params Type[] components)
		{
			GameObject go = new GameObject(name, components);
			// Passing false keeps the new object's local position, rotation and scale as they are,
			// rather than keeping its world pose under the parent.
			if (parent != null) go.transform.SetParent(parent, false);
			return go;
		}

		public static GameObject Obj (string name, Vector3 position, Transform parent = null, params Type[] components)
		{
			// The position is set after parenting, so it is local to the parent; with no parent it
			// is the world position.
			GameObject go = Obj(name, parent, components);
			go.transform.localPosition = position;
			return go;
		}

		/// <summary>A UI object: a RectTransform and a CanvasRenderer.</summary>
		public static GameObject UI (string name, Transform parent, params Type[] components)
		{
			// RectTransform and CanvasRenderer are in place before any of the caller's components
			// are added.
			GameObject go = Obj(name, parent, typeof(RectTransform), typeof(CanvasRenderer));
			foreach (Type t in components) go.AddComponent(t);
			return go;
		}

		public static Text Label (string name, Transform parent, string text)
		{
			Text label = UI(name, parent, typeof(Text)).GetComponent<Text>();
			label.text = text;
			return label;
		}

		public static Image Picture (string name, Transform parent)
		{
			Image image = UI(name, parent, typeof(Image)).GetComponent<Image>();
			// Each image gets a new sprite named after its object.
			image.sprite = new Sprite(name, 1f, 1f);
			return image;
		}

		/// <summary>A button with an image and a Text child, calling target.method(argument) when clicked.</summary>
		public static Button Button (string name, Transform parent, string text, UnityEngine.Object target = null, string method = null, object argument = null)
		{
			GameObject go = UI(name, parent, typeof(Image), typeof(Button));
			// The caption is a child named "Text"; code such as Hexagon's reads it back with
			// GetComponentInChildren<Text>.
			Label("Text", go.transform, text);
			Button button = go.GetComponent<Button>();
			// With no target the button has no listener; callers may Wire more listeners later,
			// and they run in the order they were added.
			if (target != null) Wire(button.onClick, target, method, argument);
			return button;
		}

		/// <summary>Wires an event as the editor does: a fixed argument, or the event's own value when none is given.</summary>
		public static void Wire (UnityEventBase e, UnityEngine.Object target, string method, object argument = null)
		{
			// Only a null argument takes the event's own value; a false is boxed and non-null, so
			// Level's SetActive(false) uses the fixed-argument form.
			if (argument == null) e.AddPersistentListener(target, method);
			else e.AddPersistentListener(target, method, argument);
		}

		public static Toggle Toggle (string name, Transform parent, UnityEngine.Object target, string method)
		{
			Toggle toggle = UI(name, parent, typeof(Toggle)).GetComponent<Toggle>();
			Wire(toggle.onValueChanged, target, method);
			return toggle;
		}

		public static Slider Slider (string name, Transform parent, float min, float max, UnityEngine.Object target = null, string method = null)
		{
			Slider slider = UI(name, parent, typeof(Slider)).GetComponent<Slider>();
			slider.minValue = min;
			slider.maxValue = max;
			if (target != null) Wire(slider.onValueChanged, target, method);
			return slider;
		}

		public static Dropdown Dropdown (string name, Transform parent, UnityEngine.Object target, string method)
		{
			Dropdown dropdown = UI(name, parent, typeof(Dropdown)).GetComponent<Dropdown>();
			// The dropdown shows its caption through a child Label assigned as captionText.
			dropdown.captionText = Label("Label", dropdown.transform, "");
			Wire(dropdown.onValueChanged, target, method);
			return dropdown;
		}

		public static AudioClip Clip (string name, float seconds)
		{
			// The clip is mono, not streamed, at 1000 samples per second, so 0.5 seconds gives 500
			// samples and the length is truncated to whole samples.
			AudioClip clip = AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);
			return clip;
		}

		public static T Add<T> (this GameObject go, Action<T> init = null) where T : Component
		{
			// An existing component of type T is reused, so init can configure one already passed
			// to Obj's type list; init also runs on a newly added one.
			T c = go.GetComponent<T>() ?? go.AddComponent<T>();
			init?.Invoke(c);
			return c;
		}

		public static GameObject Hidden (this GameObject go)
		{
			// Returns the same object, so a hidden object can be stored or passed on in one
			// expression.
			go.SetActive(false);
			return go;
		}

		public static GameObject Tagged (this GameObject go, string tag, int layer = 0)
		{
			go.tag = tag;
			// The layer defaults to 0 when only a tag is given.
			go.layer = layer;
			return go;
		}

		public static AudioMixer Mixer () { return new AudioMixer("volumeMaster", "volumeSound", "volumeMusic") { name = "AudioMixer" }; }
	}
}
