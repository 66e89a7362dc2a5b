/*
 * Gives every test a fresh game in one process. The constructor restores the game assembly's
 * static fields from a snapshot, points saves at a new temporary folder and captures the console.
 * Start plays the splash into the game scene. Dispose restores the console and deletes the
 * temporary folders. Tests run one at a time because all of this is process-wide.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the example host does: the scripts' static state back to how the process
/// began, PlayerPrefs in a new folder, the splash loaded and played until the game scene runs.
/// </summary>
public abstract class Game : IDisposable
{
	private static List<(FieldInfo field, object value)> statics;
	protected readonly string dataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid());
	private readonly StringWriter output = new StringWriter();
	private readonly TextWriter console = Console.Out;

	protected Game()
	{
		// The snapshot is taken by the first test only, so it holds the statics as they were
		// before any game code ran. Open generic types are skipped because their fields can't be
		// read.
		statics = statics ?? typeof(Controller).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition)
			.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			.Where(f => !f.IsLiteral).Select(f => (f, Copy(f.GetValue(null)))).ToList();
		foreach (var (field, value) in statics)
		{
			// Readonly arrays and lists are refilled in place; readonly fields of other types keep
			// what the last test left.
			if (!field.IsInitOnly)
				field.SetValue(null, Copy(value));
			else if (field.GetValue(null) is Array array)
				Array.Copy((Array)value, array, array.Length);
			else if (field.GetValue(null) is IList list)
			{
				list.Clear();
				foreach (object o in (IList)value)
					list.Add(o);
			}
		}
		Environment.SetEnvironmentVariable("STUB_DATA_DIR", dataDir);
		Environment.SetEnvironmentVariable("STUB_EMAIL", null);
		Console.SetOut(output);
	}

	private static object Copy(object value)
	{
		if (value is Array a)
			return a.Clone();
		if (!(value is IList list))
			return value;
		var copy = (IList)Activator.CreateInstance(value.GetType());
		foreach (object o in list)
			copy.Add(o);
		return copy;
	}

	/// <summary>Loads the splash and plays until the game scene has started.</summary>
	protected void Start(string email = null)
	{
		Environment.SetEnvironmentVariable("STUB_EMAIL", email);
		Host.Reset();
		Scenes.Register();
		SceneManager.LoadScene("Splash");
		Host.Play(2.7f);
	}

	protected static void Run(string line) { Program.Run(line); }
	protected static T Get<T>(string path) { return Program.Resolve<T>(path); }
	protected static void Wait(float seconds) { Host.Play(seconds); }
	protected string Printed { get { return output.ToString(); } }

	public virtual void Dispose()
	{
		Console.SetOut(console);
		Host.Reset();
		Environment.SetEnvironmentVariable("http_proxy", null);
		// This also removes the "-server" and per-player folders made from the same name.
		foreach (string dir in Directory.GetDirectories(Path.GetTempPath(), Path.GetFileName(dataDir) + "*"))
			Directory.Delete(dir, true);
	}
}
