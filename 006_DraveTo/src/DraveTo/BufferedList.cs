/*
 * Items added go to the back list and reads see only the front. Swap exchanges the two, so earlier
 * additions become readable.
 */
using System.Collections.Generic;

namespace DraveTo
{
	public class BufferedList<T>
	{
		List<T> _front = new List<T>();
		List<T> _back = new List<T>();

		public int Count { get { return _front.Count; } }

		public T this[int Index] { get { return _front[Index]; } }

		public void Swap()
		{
			List<T> Tmp = _front;
			_front = _back;
			_back = Tmp;
		}

		public void ClearFront()
		{
			_front.Clear();
		}

		public void Add(T Item)
		{
			_back.Add(Item);
		}
	}
}
