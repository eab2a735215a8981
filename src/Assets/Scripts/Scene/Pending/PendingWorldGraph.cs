/// <summary>
/// Holds a pending locale and a pending story snapshot for the next world-graph scene, each
/// independently of the other. Peek returns a value without clearing it, and Consume returns it and
/// clears it. The locale uses a nullable to mark presence while the snapshot uses null, and the
/// locale methods report absence through their bool result.
/// </summary>
public class PendingWorldGraph
{
	PlayerLocale? PendingLocale;
	IWGReadableStory PendingSnapshot;

	public void SetPendingLocale(PlayerLocale i)
	{
		ClearPendingLocale();
		PendingLocale = i;
	}

	public bool PeekPendingLocale(out PlayerLocale i)
	{
		i = default(PlayerLocale);
		if (PendingLocale.HasValue)
		{
			i = PendingLocale.Value;
			return true;
		}
		return false;
	}

	public bool ConsumePendingLocale(out PlayerLocale i)
	{
		i = default(PlayerLocale);
		if (PendingLocale.HasValue)
		{
			i = PendingLocale.Value;
			ClearPendingLocale();
			return true;
		}
		return false;
	}

	private void ClearPendingLocale()
	{
		PendingLocale = null;
	}

	public void SetPendingSnapshot(IWGReadableStory snapshot)
	{
		PendingSnapshot = snapshot;
	}

	public IWGReadableStory PeekPendingSnapshot()
	{
		return PendingSnapshot;
	}

	public bool ConsumePendingSnapshot(out IWGReadableStory i)
	{
		i = null;
		if (PendingSnapshot != null)
		{
			i = PendingSnapshot;
			PendingSnapshot = null;
			return true;
		}
		return false;
	}
}
