// Engine stand-in: the UnityScript runtime's Array, which the converted scripts call.
using System;
using System.Collections;

namespace UnityScript.Lang
{
	public class Array : ArrayList
	{
		public Array() { }
		public Array(IEnumerable items) { foreach (object o in items) Add(o); }
		public int length { get { return Count; } }
		public void Push(object value) { Add(value); }
		public System.Array ToBuiltin(Type type) { return ToArray(type); }
		public static implicit operator Array(System.Array items) { return new Array(items); }
	}
}
