/*
 * Stand-in for HelixToolkit's list types, written from their callers in this repo (real work).
 * FastList<T> keeps a backing array and a count. Its indexer reads and writes the backing array
 * without checking Count, as SurfaceSeam relies on (new Vector3Collection(n), then [i] = ...).
 * Resize sets Count (growing the array when needed); GetInternalArray hands out the array itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SharpDX;

namespace HelixToolkit.SharpDX.Core {
  public class FastList<T> : IList<T>, IReadOnlyList<T> {
    private T[] items = Array.Empty<T>();
    private int count;

    public FastList() { }
    public FastList(int capacity) { items = new T[capacity]; }
    public FastList(IEnumerable<T> collection) { AddRange(collection); }

    public int Count => count;
    public int Capacity { get => items.Length; set { if (value > items.Length) Array.Resize(ref items, value); } }
    public bool IsReadOnly => false;
    public T this[int index] { get => items[index]; set => items[index] = value; }

    private void EnsureCapacity(int min) {
      if (min > items.Length) Array.Resize(ref items, Math.Max(min, Math.Max(4, items.Length * 2)));
    }

    public void Add(T item) {
      EnsureCapacity(count + 1);
      items[count++] = item;
    }

    public void AddRange(IEnumerable<T> collection) {
      if (collection is ICollection<T> c) {
        EnsureCapacity(count + c.Count);
        c.CopyTo(items, count);
        count += c.Count;
      } else {
        foreach (var t in collection) Add(t);
      }
    }

    /// <summary>Sets Count to size. Unless fastClear, the slots gained or dropped are reset to default.</summary>
    public void Resize(int size, bool fastClear = false) {
      if (size > items.Length) Array.Resize(ref items, size);
      if (!fastClear) Array.Clear(items, Math.Min(count, size), Math.Abs(size - count));
      count = size;
    }

    public T[] GetInternalArray() => items;
    public T[] ToArray() => items.AsSpan(0, count).ToArray();
    public void Clear() { Array.Clear(items, 0, count); count = 0; }
    public int IndexOf(T item) => Array.IndexOf(items, item, 0, count);
    public bool Contains(T item) => IndexOf(item) >= 0;
    public void CopyTo(T[] array, int arrayIndex) => Array.Copy(items, 0, array, arrayIndex, count);

    public void Insert(int index, T item) {
      EnsureCapacity(count + 1);
      Array.Copy(items, index, items, index + 1, count - index);
      items[index] = item;
      count++;
    }

    public void RemoveAt(int index) {
      count--;
      Array.Copy(items, index + 1, items, index, count - index);
      items[count] = default;
    }

    public bool Remove(T item) {
      var i = IndexOf(item);
      if (i >= 0) RemoveAt(i);
      return i >= 0;
    }

    public IEnumerator<T> GetEnumerator() {
      for (var i = 0; i < count; i++) yield return items[i];
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }

  public class Vector3Collection : FastList<Vector3> {
    public Vector3Collection() { }
    public Vector3Collection(int capacity) : base(capacity) { }
    public Vector3Collection(IEnumerable<Vector3> items) : base(items) { }
  }

  public class IntCollection : FastList<int> {
    public IntCollection() { }
    public IntCollection(int capacity) : base(capacity) { }
    public IntCollection(IEnumerable<int> items) : base(items) { }
  }

  public class Color4Collection : FastList<Color4> {
    public Color4Collection() { }
    public Color4Collection(int capacity) : base(capacity) { }
    public Color4Collection(IEnumerable<Color4> items) : base(items) { }
  }
}
