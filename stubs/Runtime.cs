// Engine stand-in: the UnityScript and Boo runtime helpers that the converted scripts call
// (UnityScript.Lang.Array, UnityRuntimeServices.Invoke, Boo's RuntimeServices).
using System;
using System.Collections;
using System.Globalization;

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

	public static class UnityRuntimeServices
	{
		public static object Invoke(object target, string name, object[] args, Type scriptBaseType)
		{
			Type type = target as Type ?? target.GetType();
			foreach (var m in type.GetMethods())
			{
				if (m.Name != name || m.GetParameters().Length != args.Length) continue;
				var p = m.GetParameters();
				var converted = new object[args.Length];
				bool fits = true;
				for (int i = 0; i < args.Length && fits; i++)
				{
					try { converted[i] = Convert.ChangeType(args[i], p[i].ParameterType, CultureInfo.InvariantCulture); }
					catch (Exception) { fits = false; }
				}
				if (fits) return m.Invoke(target is Type ? null : target, converted);
			}
			throw new MissingMethodException(type.Name, name);
		}
	}
}

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		public static bool EqualityOperator(object lhs, object rhs)
		{
			if (lhs == null) return rhs == null || rhs.Equals(null);
			if (rhs == null) return lhs.Equals(null);
			if (IsNumber(lhs) && IsNumber(rhs)) return ToDouble(lhs) == ToDouble(rhs);
			return lhs.Equals(rhs);
		}
		public static bool op_Equality(object lhs, object rhs) { return EqualityOperator(lhs, rhs); }
		public static string op_Addition(string lhs, string rhs) { return lhs + rhs; }
		public static bool ToBool(object value)
		{
			if (value == null) return false;
			if (value is bool) return (bool)value;
			if (IsNumber(value)) return ToDouble(value) != 0;
			return !value.Equals(null);
		}
		public static float UnboxSingle(object value) { return Convert.ToSingle(value, CultureInfo.InvariantCulture); }
		public static object Coerce(object value, Type toType)
		{
			if (value == null || toType.IsInstanceOfType(value)) return value;
			if (toType == typeof(string)) return value.ToString();
			return Convert.ChangeType(value, toType, CultureInfo.InvariantCulture);
		}
		public static object InvokeBinaryOperator(string operatorName, object lhs, object rhs)
		{
			switch (operatorName)
			{
				case "+":
				case "op_Addition":
					if (lhs is string || rhs is string) return string.Concat(lhs, rhs);
					return ToDouble(lhs) + ToDouble(rhs);
				case "op_GreaterThan": return ToDouble(lhs) > ToDouble(rhs);
				case "op_LessThan": return ToDouble(lhs) < ToDouble(rhs);
			}
			throw new ArgumentException("Unsupported operator " + operatorName);
		}
		static bool IsNumber(object o) { return o is IConvertible && !(o is string) && !(o is bool) && !(o is char); }
		static double ToDouble(object o) { return Convert.ToDouble(o, CultureInfo.InvariantCulture); }
	}
}
