// Stand-in for the Unity.Collections package: NativeArray and NativeList over managed arrays and lists.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Unity.Collections
{
    public enum Allocator { Invalid, None, Temp, TempJob, Persistent }
    public enum NativeArrayOptions { UninitializedMemory, ClearMemory }

    public struct NativeArray<T> : IDisposable, IEnumerable<T> where T : struct
    {
        T[] items;
        /// <summary>
        /// allocator and options are ignored, so the array always starts zeroed, even for
        /// UninitializedMemory.
        /// </summary>
        public NativeArray(int length, Allocator allocator, NativeArrayOptions options = NativeArrayOptions.ClearMemory) { items = new T[length]; }
        public NativeArray(T[] array, Allocator allocator) { items = (T[])array.Clone(); }
        public bool IsCreated => items != null;
        public int Length => items.Length;
        public T this[int i] { get => items[i]; set => items[i] = value; }
        public T[] ToArray() => (T[])items.Clone();
        public void Dispose() { items = null; }
        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)items).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public struct NativeList<T> : IDisposable, IEnumerable<T> where T : struct
    {
        List<T> items;
        public NativeList(Allocator allocator) { items = new List<T>(); }
        public bool IsCreated => items != null;
        public int Length => items.Count;
        public T this[int i] => items[i];
        public void Add(T value) => items.Add(value);
        public void Dispose() { items = null; }
        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
