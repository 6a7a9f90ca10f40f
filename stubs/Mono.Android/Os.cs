// Stand-in for Mono.Android's Android.OS: Bundle as a string map, IBinder as a token.
using System.Collections.Generic;

namespace Android.OS
{
	public interface IBinder
	{
	}

	public class Bundle : Java.Lang.Object
	{
		/// <summary>
		/// Strings only, unlike Android's Bundle, which holds many value types.
		/// </summary>
		readonly Dictionary<string, string> values = new Dictionary<string, string>();

		public ICollection<string> KeySet() => values.Keys;

		public string GetString(string key) => values.TryGetValue(key, out var value) ? value : null;

		public void PutString(string key, string value) => values[key] = value;
	}
}

namespace Android.Runtime
{
	[System.AttributeUsage(System.AttributeTargets.Parameter | System.AttributeTargets.ReturnValue)]
	public sealed class GeneratedEnumAttribute : System.Attribute
	{
	}
}
