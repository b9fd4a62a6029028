namespace Zalvazo.Helpers
{
	using System;
	using System.Reflection;

	public static class Reflection
	{
		/// <summary>
		/// Loads the assembly and returns a new instance of its first public class that
		/// implements an interface of that name; null when there is none.
		/// </summary>
		public static object GrabInterface(string file, string interfaceName)
		{
			Assembly assembly = Assembly.LoadFrom(file);
			foreach (Type type in assembly.GetExportedTypes())
			{
				if (type.IsClass && !type.IsAbstract && type.GetInterface(interfaceName) != null)
					return Activator.CreateInstance(type);
			}
			return null;
		}
	}
}
