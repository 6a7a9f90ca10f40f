// Stand-in for the Play services task bindings: a Java task the app awaits through Android.Gms.Extensions.
using System.Runtime.CompilerServices;

namespace Android.Gms.Tasks
{
	public class Task : Java.Lang.Object
	{
		internal readonly System.Threading.Tasks.Task<Java.Lang.Object> Result;

		public Task(System.Threading.Tasks.Task<Java.Lang.Object> result)
		{
			Result = result;
		}
	}
}

namespace Android.Gms.Extensions
{
	public static class TasksExtensions
	{
		public static TaskAwaiter<Java.Lang.Object> GetAwaiter(this Android.Gms.Tasks.Task task) => task.Result.GetAwaiter();
	}
}
