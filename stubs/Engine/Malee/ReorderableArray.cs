// Stand-in for Malee's reorderable list: a serialized list read by index, and the attribute that marks it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Malee
{
	[Serializable]
	public class ReorderableArray<T>
	{
		[SerializeField]
		protected List<T> array = new List<T>();

		public T this[int index]
		{
			get { return array[index]; }
			set { array[index] = value; }
		}

		public int Length => array.Count;

		public void Add(T item)
		{
			array.Add(item);
		}
	}

	public class ReorderableAttribute : PropertyAttribute
	{
	}
}
