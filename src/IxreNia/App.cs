/*
 * A WPF application class whose constructor adds no startup behavior.
 */
using System.Windows;

namespace IxreNia
{
	public class App : Application
	{
		public App()
		{
		}
	}
}
