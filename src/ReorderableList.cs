/*
 * A component that exposes a List<T> through IList<T>, with every interface member implemented
 * explicitly and forwarding to the list property. A subclass can override list to fill or sort the
 * backing realList lazily. Since each member here reads list through that property, such work runs
 * before each operation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ReorderableList<T>: MonoBehaviour, IList<T>
{
	/// <summary>
	/// The backing storage; the base list property returns and replaces this field directly.
	/// </summary>
	public List<T> realList= new List<T>();
	public virtual List<T> list {get {return realList;} set {realList= value;}}
	
	/// <summary>
	/// Explicit implementations mean callers need an IList&lt;T&gt; or ICollection&lt;T&gt;
	/// reference to reach these members.
	/// </summary>
	int ICollection<T>.Count
	{
		get { return list.Count; }
	}
	bool ICollection<T>.IsReadOnly
	{
		get { return false; }
	}
	T IList<T>.this[int index]
	{
		get
		{
			return list[index];
		}
		set
		{
			list[index]= value;
		}
	}
	void ICollection<T>.Add(T item)
	{
		list.Add(item);
		return;
	}
	void ICollection<T>.Clear()
	{
		list.Clear();
		return;
	}
	bool ICollection<T>.Contains(T item)
	{
		return list.Contains(item);
	}
	void ICollection<T>.CopyTo(T[] array, int arrayIndex)
	{
		list.CopyTo(array, arrayIndex);
		return;
	}
	public override string ToString()
	{
		// For BoxCollider with three items this gives "ReorderableList (UnityEngine.BoxCollider,
		// 3)"; reading Count goes through list, so an override may fill or sort first.
		return "ReorderableList (" + typeof(T).ToString() + ", " + list.Count + ")";
	}
	IEnumerator IEnumerable.GetEnumerator()
	{
		return list.GetEnumerator();
	}
	IEnumerator<T> IEnumerable<T>.GetEnumerator()
	{
		return list.GetEnumerator();
	}
	int IList<T>.IndexOf(T item)
	{
		return list.IndexOf(item);
	}
	void IList<T>.Insert(int index, T item)
	{
		list.Insert(index, item);
		return;
	}
	bool ICollection<T>.Remove(T item)
	{
		return list.Remove(item);
	}
	void IList<T>.RemoveAt(int index)
	{
		list.RemoveAt(index);
		return;
	}
}
