// Engine stand-in: the UnityScript and Boo runtime helpers that Unity ships and the scripts call.
using System;
using System.Collections;
using System.Globalization;

namespace UnityScript.Lang
{
	// UnityScript's Array: setting an index past the end grows the list.
	public class Array : CollectionBase
	{
		public object this[int index]
		{
			get { return InnerList[index]; }
			set
			{
				while (InnerList.Count <= index) InnerList.Add(null);
				InnerList[index] = value;
			}
		}
		public void Add(object value) { InnerList.Add(value); }
		public object Pop()
		{
			object last = InnerList[Count - 1];
			InnerList.RemoveAt(Count - 1);
			return last;
		}
		public object Shift()
		{
			object first = InnerList[0];
			InnerList.RemoveAt(0);
			return first;
		}
		public int Unshift(object value, params object[] more)
		{
			InnerList.InsertRange(0, more);
			InnerList.Insert(0, value);
			return Count;
		}
	}

	public static class UnityBuiltins
	{
		// Like UnityScript: the leading number of the text, 0 where there is none.
		public static int parseInt(string s)
		{
			int end = 0;
			s = (s ?? "").Trim();
			if (end < s.Length && (s[end] == '-' || s[end] == '+')) end++;
			while (end < s.Length && char.IsDigit(s[end])) end++;
			int v;
			return int.TryParse(s.Substring(0, end), out v) ? v : 0;
		}
		public static int parseInt(float f) { return (int)f; }
		public static int parseInt(double f) { return (int)f; }
		public static int parseInt(int i) { return i; }
		public static float parseFloat(string s) { float v; return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0f; }
		public static float parseFloat(float f) { return f; }
		public static float parseFloat(double f) { return (float)f; }
		public static float parseFloat(int i) { return i; }
	}

	public static class UnityRuntimeServices
	{
		public static readonly IEnumerator EmptyEnumerator = new object[0].GetEnumerator();
	}
}

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		public static bool ToBool(object o)
		{
			if (o == null) return false;
			if (o is bool) return (bool)o;
			if (o is IConvertible && !(o is string)) return Convert.ToDouble(o) != 0;
			return true;
		}
	}
}
