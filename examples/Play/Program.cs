/*
 * Drives the game from text commands: Main sets an invariant culture, registers and loads the
 * Splash scene, then reads standard input one line at a time and hands each line to Run. Run
 * dispatches on the first word. Presses, holds and typing act directly on UI components, while
 * wait, key, focus and pause go through Host to play frames or change the application state.
 * Resolve turns object paths into scene objects: with FindType and Member it walks fields,
 * properties and list indexes by reflection, then child transforms by name. A failing command
 * prints its error, and the loop goes on with the next line.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Example host: loads the splash as the engine does, then reads one command a line from standard
/// input and plays the frames and the player's presses.
/// </summary>
public static class Program
{
	private const string Help = @"Commands (one a line):
  wait S                 play S seconds of frames
  call Type.Method [args] call a public method of the scene's component of that type (or a static one)
  press OBJECT           click that object's Button
  hold OBJECT S          press, hold S seconds, release (an EventTrigger)
  type OBJECT TEXT       type into that input field, or set that slider
  key KEY                press a key (e.g. Escape) for one frame
  focus on|off           the application gains or loses focus
  pause on|off           the application is paused or resumed
  show OBJECT            print the texts under it and each button's interactable flag, or a value
  quit
OBJECT is a member path from a script type, then /child steps by name, e.g. Controller.buildingGOs[0]/cost";

	public static void Main()
	{
		// Both the default for new threads and the current thread use the invariant culture, so
		// float.Parse and printed numbers use '.' as the decimal point on any machine.
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Scenes.Register();
		SceneManager.LoadScene("Splash");
		string line;
		// Stops when quit sets Host.quitRequested or when standard input ends and ReadLine returns
		// null.
		while (!Host.quitRequested && (line = Console.ReadLine()) != null)
		{
			// Blank lines and lines starting with # are skipped without being echoed.
			if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
				continue;
			// Each command is echoed with a "> " prefix ahead of its output, so a transcript shows
			// which command printed what.
			Console.WriteLine("> " + line);
			try
			{
				Run(line);
			}
			catch (Exception e)
			{
				// Methods run through reflection wrap the real error in a
				// TargetInvocationException, so the inner exception is reported. A missing word,
				// such as "wait" with no seconds, also ends up here as an index error, and the
				// loop goes on.
				Exception error = e is TargetInvocationException ? e.InnerException : e;
				Console.WriteLine("! " + error.GetType().Name + ": " + error.Message);
			}
		}
	}

	/// <summary>Runs one command line.</summary>
	public static void Run(string line)
	{
		string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		// Everything after the second word, joined by single spaces: "type Name hello  world"
		// gives "hello world".
		string rest = words.Length > 2 ? string.Join(" ", words.Skip(2)) : string.Empty;
		switch (words[0])
		{
			case "help":
				Console.WriteLine(Help);
				break;
			case "wait":
				Host.Play(float.Parse(words[1]));
				break;
			case "call":
				Call(words[1], words.Skip(2).ToArray());
				break;
			case "press":
				Button button = Resolve<GameObject>(words[1]).GetComponent<Button>();
				// A button that is not interactable is not clicked, as with a real tap.
				if (button.interactable)
					button.onClick.Invoke();
				else
					Console.WriteLine("(not interactable)");
				break;
			case "hold":
				EventTrigger trigger = Resolve<GameObject>(words[1]).GetComponent<EventTrigger>();
				Fire(trigger, EventTriggerType.PointerDown);
				Host.Play(float.Parse(words[2]));
				Fire(trigger, EventTriggerType.PointerUp);
				break;
			case "type":
				GameObject field = Resolve<GameObject>(words[1]);
				// A slider takes the text as a number. Otherwise the object must have an
				// InputField, and any Text on the same object is given the text as well.
				if (field.TryGetComponent(out Slider slider))
					slider.value = float.Parse(rest);
				else
				{
					field.GetComponent<InputField>().text = rest;
					if (field.TryGetComponent(out Text text))
						text.text = rest;
				}
				break;
			case "key":
				// The key name must match a KeyCode member exactly, including case; one frame is
				// then played with the key pressed.
				Host.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
				Host.Frame();
				break;
			case "focus":
				Host.Focus(words[1] == "on");
				break;
			case "pause":
				Host.Pause(words[1] == "on");
				break;
			case "show":
				object value = Resolve<object>(words[1]);
				// Scene objects are printed as their whole hierarchy; any other value, such as a
				// number or a list, is printed on one line.
				if (value is GameObject || value is Component)
					Show(AsGameObject(value).transform, words[1]);
				else
					Console.WriteLine(words[1] + " = " + Format(value));
				break;
			case "quit":
				Host.quitRequested = true;
				break;
			default:
				Console.WriteLine("unknown command; try help");
				break;
		}
	}

	private static void Fire(EventTrigger trigger, EventTriggerType type)
	{
		// Only entries whose event id matches are invoked; a trigger with no such entry does
		// nothing.
		foreach (EventTrigger.Entry entry in trigger.triggers.Where(e => e.eventID == type))
			entry.callback.Invoke(new BaseEventData());
	}

	private static string Format(object value)
	{
		// A string is itself enumerable, so it is excluded to keep it from printing as a list of
		// characters; null ends up as an empty string through the concatenation.
		if (value is IEnumerable list && !(value is string))
			return "[" + string.Join(", ", list.Cast<object>()) + "]";
		return value + string.Empty;
	}

	private static void Show(Transform t, string path)
	{
		GameObject go = t.gameObject;
		// Only the object's own active flag is checked, so a child under a hidden parent is not
		// marked hidden.
		string state = go.activeSelf ? string.Empty : " (hidden)";
		if (go.TryGetComponent(out Text text))
			Console.WriteLine(path + ": " + text.text.Replace("\n", " | ") + state);
		if (go.TryGetComponent(out TMPro.TextMeshProUGUI tmp))
			Console.WriteLine(path + ": " + tmp.text.Replace("\n", " | ") + state);
		if (go.TryGetComponent(out InputField input))
			Console.WriteLine(path + " [input]: " + input.text + state);
		if (go.TryGetComponent(out Button button))
			Console.WriteLine(path + " [button] " + (button.interactable ? "interactable" : "not interactable") + state);
		// Recurses depth first and extends the path by each child's name, so a printed path can be
		// passed back to press or show.
		foreach (Transform child in t)
			Show(child, path + "/" + child.name);
	}

	private static Type FindType(string name)
	{
		// A full type name is looked up in Controller's assembly first, then a bare name among the
		// types of GameObject's assembly.
		return typeof(Controller).Assembly.GetType(name) ?? typeof(GameObject).Assembly.GetTypes().FirstOrDefault(t => t.Name == name)
			?? throw new ArgumentException("no type " + name);
	}

	/// <summary>Resolves Type.member(.member|[i])* then /child steps by name.</summary>
	public static T Resolve<T>(string path)
	{
		string[] parts = path.Split('/');
		// "Controller.buildingGOs[0]/cost" becomes the steps Controller, buildingGOs and [0] plus
		// the child step cost: the Controller type, its buildingGOs member, element 0 of that
		// list, then that element's child named cost.
		string[] steps = parts[0].Replace("[", ".[").Split('.');
		Type type = FindType(steps[0]);
		object current = null;
		for (int i = 1; i < steps.Length; i++)
		{
			string step = steps[i];
			if (step.StartsWith("["))
			{
				int index = int.Parse(step.Trim('[', ']'));
				current = current is IList list ? list[index] : throw new ArgumentException(steps[i - 1] + " is no list");
			}
			else
				current = Member(type, current, step);
			type = current?.GetType();
		}
		// A bare type name resolves to that type's object in the scene.
		if (steps.Length == 1)
			current = UnityEngine.Object.FindObjectOfType(type);
		// Each /step looks only at direct children and takes the first one with exactly that name.
		for (int i = 1; i < parts.Length; i++)
		{
			Transform t = AsGameObject(current).transform;
			current = t.Cast<Transform>().FirstOrDefault(c => c.name == parts[i])?.gameObject
				?? throw new ArgumentException("no child " + parts[i] + " under " + t.name);
		}
		// The result is converted for T: the object itself for GameObject, the component fetched
		// from the object for a Component type, and a plain cast otherwise.
		if (typeof(T) == typeof(GameObject))
			return (T)(object)AsGameObject(current);
		if (typeof(Component).IsAssignableFrom(typeof(T)))
			return (T)(object)AsGameObject(current).GetComponent(typeof(T));
		return (T)current;
	}

	private static GameObject AsGameObject(object o)
	{
		return o as GameObject ?? (o as Component)?.gameObject ?? throw new ArgumentException("not an object in the scene");
	}

	private static object Member(Type type, object target, string name)
	{
		const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
		// Fields are tried before properties, public or not, static or instance.
		MemberInfo m = type.GetField(name, flags) ?? (MemberInfo)type.GetProperty(name, flags) ?? throw new ArgumentException("no member " + name + " in " + type.Name);
		bool isStatic = m is FieldInfo f ? f.IsStatic : ((PropertyInfo)m).GetMethod.IsStatic;
		// An instance member with no object yet, as in the first step of a path, is read from the
		// scene's object of that type.
		if (!isStatic && target == null)
			target = UnityEngine.Object.FindObjectOfType(type) ?? throw new ArgumentException("no " + type.Name + " in the scene");
		return m is FieldInfo field ? field.GetValue(isStatic ? null : target) : ((PropertyInfo)m).GetValue(isStatic ? null : target);
	}

	private static void Call(string path, string[] args)
	{
		// Split at the last dot: "Controller.Buy" gives the type Controller and the method Buy.
		int dot = path.LastIndexOf('.');
		Type type = FindType(path.Substring(0, dot));
		// Only public methods are searched, and among overloads the first one with as many
		// parameters as there are arguments is taken.
		MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance)
			.FirstOrDefault(m => m.Name == path.Substring(dot + 1) && m.GetParameters().Length == args.Length)
			?? throw new ArgumentException("no method " + path + " with " + args.Length + " arguments");
		object target = method.IsStatic ? null : UnityEngine.Object.FindObjectOfType(type) ?? throw new ArgumentException("no " + type.Name + " in the scene");
		// Enum arguments are parsed by member name; all other arguments are converted with
		// ChangeType in the invariant culture.
		object[] values = method.GetParameters().Select((p, i) => p.ParameterType.IsEnum
			? Enum.Parse(p.ParameterType, args[i]) : System.Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
		object result = method.Invoke(target, values);
		// A returned IEnumerator is started as a coroutine on the target, or on the scene's
		// Controller when the method is static; other non-void results are printed.
		if (result is IEnumerator routine)
			((MonoBehaviour)(target ?? UnityEngine.Object.FindObjectOfType(typeof(Controller)))).StartCoroutine(routine);
		else if (method.ReturnType != typeof(void))
			Console.WriteLine(path + " = " + Format(result));
	}
}
