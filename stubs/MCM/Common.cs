// Stand-in for the MCM settings library (MCM.Common: refs and dropdowns): written from the mod's callers.
using System;
using System.Collections.Generic;

namespace MCM.Common
{
    public interface IRef
    {
        Type Type { get; }
        object Value { get; set; }
    }

    // A value read and written through the mod's getter and setter.
    public partial class ProxyRef<T> : IRef
    {
        private readonly Func<T> _getter;
        private readonly Action<T> _setter;

        public ProxyRef(Func<T> getter, Action<T> setter)
        {
            _getter = getter ?? throw new ArgumentNullException(nameof(getter));
            _setter = setter;
        }

        public Type Type => typeof(T);

        public object Value
        {
            get => _getter();
            set
            {
                if (_setter == null)
                    throw new InvalidOperationException("This ref has no setter.");
                _setter((T)value);
            }
        }
    }

    // A value held by the ref itself (the mod passes a button's Action this way).
    public partial class StorageRef : IRef
    {
        public StorageRef(object value)
        {
            Value = value;
        }

        public Type Type => Value?.GetType() ?? typeof(object);

        public object Value { get; set; }
    }

    internal interface IDropdownSelection
    {
        int SelectedIndex { get; set; }
        int Count { get; }
        int IndexOfValue(object value);
    }

    // A list of choices with one selected entry.
    public partial class Dropdown<T> : List<T>, IDropdownSelection
    {
        public Dropdown(IEnumerable<T> values, int selectedIndex) : base(values ?? new T[0])
        {
            SelectedIndex = selectedIndex;
        }

        public int SelectedIndex { get; set; }

        public T SelectedValue
        {
            get => SelectedIndex >= 0 && SelectedIndex < Count ? this[SelectedIndex] : default;
            set
            {
                var index = IndexOf(value);
                if (index >= 0)
                    SelectedIndex = index;
            }
        }

        int IDropdownSelection.IndexOfValue(object value) => value is T typed ? IndexOf(typed) : -1;

        public override string ToString() => SelectedValue?.ToString() ?? string.Empty;
    }
}
