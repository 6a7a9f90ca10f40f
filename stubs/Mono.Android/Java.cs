// Stand-in for Mono.Android's Java.Lang: Java objects are plain .NET objects; getClass().getMethod() finds the .NET method or property.
using System;
using System.Reflection;

namespace Java.Lang
{
	public class Object
	{
		public Class Class => new Class(GetType());

		public static implicit operator Object(string value) => value == null ? null : new String(value);
	}

	public sealed class String : Object
	{
		readonly string value;

		public String(string value)
		{
			this.value = value;
		}

		public override string ToString() => value;
	}

	public sealed class Class : Object
	{
		readonly Type type;

		internal Class(Type type)
		{
			this.type = type;
		}

		/// <summary>
		/// "getX" finds a method named so (any case) or else the property X, as a Java getter would be bound.
		/// </summary>
		public Reflect.Method GetMethod(string name, params Class[] parameterTypes)
		{
			var flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase;
			MethodInfo method = type.GetMethod(name, flags, null, Type.EmptyTypes, null);
			if (method == null && name.StartsWith("get"))
				method = type.GetProperty(name.Substring(3), flags)?.GetMethod;
			if (method == null)
				throw new MissingMethodException(type.FullName, name);
			return new Reflect.Method(method);
		}
	}
}

namespace Java.Lang.Reflect
{
	public sealed class Method : Java.Lang.Object
	{
		readonly MethodInfo method;

		internal Method(MethodInfo method)
		{
			this.method = method;
		}

		public Java.Lang.Object Invoke(Java.Lang.Object obj, params Java.Lang.Object[] args)
		{
			object result = method.Invoke(obj, args);
			return result as Java.Lang.Object ?? (result == null ? null : new Java.Lang.String(result.ToString()));
		}
	}
}
