// Stand-in for the Input System's ReadOnlyArray<T> (Unity Input System): a read-only view of an array.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.InputSystem.Utilities
{
    public struct ReadOnlyArray<TValue> : IReadOnlyList<TValue>
    {
        private readonly TValue[] m_Array;

        public ReadOnlyArray(TValue[] array)
        {
            m_Array = array;
        }

        public int Count
        {
            get { return m_Array == null ? 0 : m_Array.Length; }
        }

        public TValue this[int index]
        {
            get
            {
                if (index < 0 || index >= Count)
                {
                    throw new ArgumentOutOfRangeException(nameof(index));
                }
                return m_Array[index];
            }
        }

        public int IndexOf(Predicate<TValue> predicate)
        {
            for (int i = 0; i < Count; i++)
            {
                if (predicate(m_Array[i]))
                {
                    return i;
                }
            }
            return -1;
        }

        public TValue[] ToArray()
        {
            return m_Array == null ? new TValue[0] : (TValue[])m_Array.Clone();
        }

        public IEnumerator<TValue> GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
            {
                yield return m_Array[i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public static implicit operator ReadOnlyArray<TValue>(TValue[] array)
        {
            return new ReadOnlyArray<TValue>(array);
        }
    }
}
