using System;
using System.IO;
using System.Threading;
using PowerTrackMobile.Headless;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PowerTrackMobile.Tests
{
	/// <summary>
	/// Starts the app as the head does, with its settings in a file of this test's own.
	/// </summary>
	public abstract class AppHarness : IDisposable
	{
		readonly string settingsFile = Path.Combine(Path.GetTempPath(), "powertrack-tests-" + Guid.NewGuid().ToString("N") + ".txt");

		protected AppHarness()
		{
			Environment.SetEnvironmentVariable("PLUGIN_SETTINGS_FILE", settingsFile);
		}

		protected App App { get; private set; }

		protected App StartApp()
		{
			App = Program.Start();
			return App;
		}

		/// <summary>
		/// The page the user sees now.
		/// </summary>
		protected Page Shown => Program.ShownPage(App.MainPage);

		/// <summary>
		/// Waits up to ten seconds for a condition that the app reaches asynchronously.
		/// </summary>
		protected static void WaitFor(Func<bool> condition, string what)
		{
			var deadline = DateTime.UtcNow.AddSeconds(10);
			while (!condition())
			{
				if (DateTime.UtcNow > deadline)
					throw new TimeoutException("Timed out waiting for " + what);
				Thread.Sleep(20);
			}
		}

		public virtual void Dispose()
		{
			File.Delete(settingsFile);
		}
	}
}
