/// <summary>
/// Single-slot holder for data passed to the next scene. A separate flag marks presence, so default
/// values such as false or zero still count as pending. Peeking keeps the data, while consuming
/// resets it.
/// </summary>
public class PendingScene<T>
{
	private T PendingData;
	private bool HasPendingData;

	public void SetPendingSceneData(T data)
	{
		PendingData = data;
		HasPendingData = true;
	}

	public bool TryPeekPendingSceneData(out T data)
	{
		data = default(T);
		if (HasPendingData)
		{
			data = PendingData;
			return true; // can peek
		}
		return false; // cannot peek
	}

	public bool TryConsumePendingSceneData(out T data)
	{
		data = default(T);
		if (HasPendingData)
		{
			data = PendingData;
			PendingData = default(T);
			HasPendingData = false;
			return true; // can consume
		}
		return false; // cannot consume
	}
}
