// Stand-in for Easy Save 2 (Moodkie): values saved and loaded by tag ("Data.txt?tag=x") in a JSON file under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;

public static class ES2
{
	static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true };

	static string FileOf(string path, out string tag)
	{
		int i = path.IndexOf("?tag=");
		tag = i < 0 ? null : path.Substring(i + 5);
		return Path.Combine(Application.persistentDataPath, i < 0 ? path : path.Substring(0, i));
	}

	static JsonObject Read(string file)
	{
		return File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file)).AsObject() : new JsonObject();
	}

	public static bool Exists(string path)
	{
		string file = FileOf(path, out string tag);
		return File.Exists(file) && (tag == null || Read(file).ContainsKey(tag));
	}

	public static void Delete(string path)
	{
		File.Delete(FileOf(path, out _));
	}

	public static void Save<T>(T data, string path)
	{
		string file = FileOf(path, out string tag);
		JsonObject root = Read(file);
		root[tag] = JsonSerializer.SerializeToNode(data, Options);
		File.WriteAllText(file, root.ToJsonString());
	}

	public static T Load<T>(string path)
	{
		string file = FileOf(path, out string tag);
		JsonNode node = Read(file)[tag];
		if (node == null)
			throw new KeyNotFoundException("ES2: no data saved with tag '" + tag + "' in " + file);
		return node.Deserialize<T>(Options);
	}

	public static List<T> LoadList<T>(string path)
	{
		return Load<List<T>>(path);
	}

	public static Dictionary<TKey, TValue> LoadDictionary<TKey, TValue>(string path)
	{
		return Load<Dictionary<TKey, TValue>>(path);
	}
}
