using System;

namespace Evolution.UI
{
    /// <summary>
    /// A value that raises PropertyChanged with the new value each time it is set.
    /// </summary>
    public class Observable<T>
    {
        private T _value;

        public Observable(T value)
        {
            _value = value;
        }

        public event Action<T> PropertyChanged;

        public T Value
        {
            get { return _value; }
            set
            {
                _value = value;
                if (PropertyChanged != null)
                    PropertyChanged(value);
            }
        }
    }
}
