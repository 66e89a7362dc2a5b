// Stand-in for the game engine's built-in components (Animator, AudioSource, ParticleSystem,
// CanvasGroup, Rigidbody2D), the inspector attributes, and WWW / WWWForm, which post real HTTP
// forms with HttpClient (following the standard http_proxy setting).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class HideInInspector : Attribute { }

	public class HeaderAttribute : Attribute
	{
		public HeaderAttribute(string header) { }
	}

	public class RequireComponent : Attribute
	{
		public RequireComponent(Type type) { }
	}

	public struct AnimatorStateInfo
	{
		internal string state;
		public bool IsName(string name) { return state == name; }
	}

	/// <summary>Remembers triggers and bools; the scene may name the state that a trigger leads to.</summary>
	public class Animator : Behaviour
	{
		private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		private readonly Dictionary<string, string> transitions = new Dictionary<string, string>();
		private readonly List<string> triggers = new List<string>();
		private string state = string.Empty;

		public float speed { get; set; } = 1;

		/// <summary>Scene set-up: the trigger leads to the named state.</summary>
		public void LeadsTo(string trigger, string stateName) { transitions[trigger] = stateName; }

		/// <summary>Whether the trigger was set since the start (what an animation would show).</summary>
		public bool WasTriggered(string trigger) { return triggers.Contains(trigger); }

		public string LastTrigger { get { return triggers.LastOrDefault(); } }

		public void SetTrigger(string name)
		{
			triggers.Add(name);
			if (transitions.TryGetValue(name, out string next))
				state = next;
		}

		public void SetBool(string name, bool value) { bools[name] = value; }
		public bool GetBool(string name) { return bools.TryGetValue(name, out bool b) && b; }
		/// <summary>
		/// The layer is ignored, and the state changes only through triggers that LeadsTo has
		/// named.
		/// </summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) { return new AnimatorStateInfo { state = state }; }
	}

	public class AudioSource : Behaviour
	{
		public float volume { get; set; } = 1;
		public float pitch { get; set; } = 1;
		public bool isPlaying { get; private set; }
		/// <summary>
		/// Nothing ever stops it: isPlaying stays true, whereas the engine's source turns false
		/// when its clip ends.
		/// </summary>
		public void Play() { isPlaying = true; }
	}

	public class ParticleSystem : Component
	{
		public struct MainModule
		{
			internal ParticleSystem system;
			public float startSpeed { set { system.startSpeed = value; } }
			public Color startColor { set { system.startColor = value; } }
		}

		public struct ShapeModule
		{
			internal ParticleSystem system;
			public Vector3 scale { get { return system.scale; } set { system.scale = value; } }
		}

		internal float startSpeed;
		internal Color startColor;
		internal Vector3 scale;

		public bool isPlaying { get; private set; }
		public MainModule main { get { return new MainModule { system = this }; } }
		public ShapeModule shape { get { return new ShapeModule { system = this }; } }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class CanvasGroup : Component
	{
		public float alpha { get; set; } = 1;
	}

	public class Collision2D { }

	/// <summary>Falls under gravity (gravityScale) each fixed step, nothing more.</summary>
	public class Rigidbody2D : Component
	{
		private static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();

		public float gravityScale { get; set; } = 1;
		public Vector2 velocity { get; set; }

		public Rigidbody2D() { bodies.Add(this); }

		/// <summary>
		/// Moves each live body by its velocity under a fixed downward 981 times gravityScale per
		/// second squared; unlike the engine, no Physics2D.gravity setting, mass, drag or
		/// collisions play a part.
		/// </summary>
		internal static void Step()
		{
			bodies.RemoveAll(b => b.destroyed);
			foreach (Rigidbody2D b in bodies.ToList())
				if (b.gameObject != null && Engine.IsLive(b.gameObject))
				{
					b.velocity = new Vector2(b.velocity.x, b.velocity.y - 981f * b.gravityScale * Time.deltaTime);
					b.transform.position = b.transform.position + (Vector3)new Vector2(b.velocity.x * Time.deltaTime, b.velocity.y * Time.deltaTime);
				}
		}
	}

	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
	}

	/// <summary>A real HTTP POST of the form; a coroutine that yields it waits until it is done.</summary>
	public class WWW : YieldInstruction
	{
		private readonly Task<(string text, string error)> request;

		public WWW(string url, WWWForm form) { request = Post(url, form); }

		private static async Task<(string, string)> Post(string url, WWWForm form)
		{
			try
			{
				var handler = new HttpClientHandler();
				string proxy = Environment.GetEnvironmentVariable("http_proxy");
				if (!string.IsNullOrEmpty(proxy))
					handler.Proxy = new WebProxy(proxy);
				using (var client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(20) })
				using (HttpResponseMessage response = await client.PostAsync(url, new FormUrlEncodedContent(form.fields)).ConfigureAwait(false))
				{
					string body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
					return response.IsSuccessStatusCode ? (body, null) : (body, (int)response.StatusCode + " " + response.ReasonPhrase);
				}
			}
			catch (Exception e)
			{
				return (string.Empty, e.Message);
			}
		}

		internal void WaitUntilDone() { request.Wait(); }
		public bool isDone { get { return request.IsCompleted; } }
		public string text { get { WaitUntilDone(); return request.Result.text; } }
		public string error { get { WaitUntilDone(); return request.Result.error; } }
	}
}
