// Stand-in for the Unity engine: layers, system language, navigation paths and web requests (no network: a request's URL is kept in Requested, nothing is sent).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null };

		public int value;

		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }

		public static int NameToLayer(string layerName)
		{
			int layer = names.IndexOf(layerName);
			if (layer < 0 && names.Count < 32)
			{
				layer = names.Count;
				names.Add(layerName);
			}
			return layer;
		}

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (var layerName in layerNames)
			{
				int layer = NameToLayer(layerName);
				if (layer >= 0)
					mask |= 1 << layer;
			}
			return mask;
		}
	}

	public enum SystemLanguage { English = 10, French = 14 }

	public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

	public class NavMeshPath
	{
		public NavMeshPathStatus status = NavMeshPathStatus.PathInvalid;
		public Vector3[] corners = new Vector3[0];
	}

	public class WWW : CustomYieldInstruction, IDisposable
	{
		public string text = "";
		public string error = "no network in the stand-in";

		public static readonly List<string> Requested = new List<string>();

		public WWW(string url) { Requested.Add(url); }

		public override bool keepWaiting { get { return false; } }

		public void Dispose() { }

		public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
	}
}
