// Stand-in for the I2 Localization plug-in: English terms read from terms.txt beside the build
// output (Key=Text, one a line); a term it lacks gives the key.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace I2.Loc
{
	public static class ScriptLocalization
	{
		private static Dictionary<string, string> terms;

		public static string Get(string Term)
		{
			if (terms == null)
			{
				terms = new Dictionary<string, string>();
				string path = Path.Combine(AppContext.BaseDirectory, "terms.txt");
				if (File.Exists(path))
					foreach (string line in File.ReadAllLines(path))
					{
						int eq = line.IndexOf('=');
						if (eq > 0 && !line.StartsWith("#"))
							terms[line.Substring(0, eq)] = line.Substring(eq + 1).Replace("\\n", "\n");
					}
			}
			return terms.TryGetValue(Term, out string text) ? text : Term;
		}
	}

	public class LocalizationParamsManager : Behaviour
	{
		private readonly Dictionary<string, string> parameters = new Dictionary<string, string>();

		/// <summary>Stores the value and puts it in place of {[NAME]} in the text on this object.</summary>
		public void SetParameterValue(string ParamName, string ParamValue, bool localize = true)
		{
			parameters[ParamName] = ParamValue;
			string tag = "{[" + ParamName + "]}";
			if (gameObject.TryGetComponent(out UnityEngine.UI.Text text))
				text.text = text.text.Replace(tag, ParamValue);
			if (gameObject.TryGetComponent(out TMPro.TextMeshProUGUI textMesh))
				textMesh.text = textMesh.text.Replace(tag, ParamValue);
		}
		public string GetParameterValue(string ParamName) { return parameters.TryGetValue(ParamName, out string v) ? v : null; }
	}
}
