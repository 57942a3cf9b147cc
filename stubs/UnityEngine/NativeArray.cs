// Stand-in for Unity.Collections' NativeArray<T>: a plain managed array (or a view on part of one)
// holding what a GPU readback returned. Only the members the idle game calls.
using System.Collections;
using System.Collections.Generic;

namespace Unity.Collections
{
    public struct NativeArray<T> : IEnumerable<T> where T : struct
    {
        private readonly T[] array;
        private readonly int start;
        private readonly int length;

        internal NativeArray(T[] array) : this(array, 0, array.Length) { }

        private NativeArray(T[] array, int start, int length)
        {
            this.array = array;
            this.start = start;
            this.length = length;
        }

        public int Length => length;

        /// <summary>A view on elements [start, start + length) of this array, sharing its storage.</summary>
        public NativeArray<T> GetSubArray(int start, int length)
        {
            if (start < 0 || length < 0 || start + length > this.length)
                throw new System.ArgumentOutOfRangeException(nameof(length),
                    $"GetSubArray({start}, {length}) outside a NativeArray of length {this.length}");
            return new NativeArray<T>(array, this.start + start, length);
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < length; i++)
                yield return array[start + i];
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        internal System.ReadOnlySpan<T> AsSpan() => new System.ReadOnlySpan<T>(array, start, length);
    }
}
