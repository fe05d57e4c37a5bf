using System.Collections;
using System.Collections.Generic;

namespace Evolution.Common
{
    public interface IPriorityItem
    {
        int Priority { get; }
    }

    /// <summary>
    /// Where an item goes among the items of equal priority: Before = behind them (served after them),
    /// After = ahead of them (served first).
    /// </summary>
    public enum InsertMode
    {
        Before,
        After
    }

    /// <summary>
    /// Items ordered by descending priority; Dequeue gives the highest, or default when empty.
    /// </summary>
    public class PriorityQueue<T> : IEnumerable<T> where T : IPriorityItem
    {
        private readonly List<T> _items = new List<T>();

        public int Count
        {
            get { return _items.Count; }
        }

        public void Enqueue(T item, InsertMode mode)
        {
            var index = mode == InsertMode.After
                ? _items.FindIndex(x => x.Priority <= item.Priority)
                : _items.FindIndex(x => x.Priority < item.Priority);
            _items.Insert(index < 0 ? _items.Count : index, item);
        }

        public T Dequeue()
        {
            if (_items.Count == 0)
                return default(T);
            var item = _items[0];
            _items.RemoveAt(0);
            return item;
        }

        public void Clear()
        {
            _items.Clear();
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
