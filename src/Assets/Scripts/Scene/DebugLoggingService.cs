using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DebugLoggingService : MonoBehaviour
{
	public Text LogText;
	public int MaxLines = 30;

	private Queue<string> Lines = new Queue<string>();

	private void Awake()
	{
		Application.logMessageReceived += HandleLog;
	}

	private void OnDestroy()
	{
		Application.logMessageReceived -= HandleLog;
	}

	private void HandleLog(string condition, string stackTrace, LogType type)
	{
		Lines.Enqueue(type == LogType.Log ? condition : type + ": " + condition);
		while (Lines.Count > MaxLines)
		{
			Lines.Dequeue();
		}
		if (LogText != null)
		{
			LogText.text = string.Join("\n", Lines.ToArray());
		}
	}
}
