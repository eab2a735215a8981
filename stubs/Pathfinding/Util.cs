// Stand-in for the A* Pathfinding Project: object and list pools, and the namespaces that files import without using.
using System.Collections.Generic;

namespace Pathfinding.Util
{
	public interface IAstarPooledObject
	{
		void OnEnterPool();
	}

	public static class ObjectPool<T> where T : class, IAstarPooledObject, new()
	{
		static readonly Stack<T> pool = new Stack<T>();

		public static T Claim() => pool.Count > 0 ? pool.Pop() : new T();

		public static void Release(T obj)
		{
			obj.OnEnterPool();
			pool.Push(obj);
		}
	}

	public static class ListPool<T>
	{
		static readonly Stack<List<T>> pool = new Stack<List<T>>();

		public static List<T> Claim() => pool.Count > 0 ? pool.Pop() : new List<T>();

		public static void Release(List<T> list)
		{
			list.Clear();
			pool.Push(list);
		}
	}
}

namespace Pathfinding.RVO { internal class Placeholder { } }
namespace Pathfinding.Voxels { internal class Placeholder { } }
namespace Pathfinding.ClipperLib { internal class Placeholder { } }
namespace Pathfinding.Poly2Tri { internal class Placeholder { } }
