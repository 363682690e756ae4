/*
 * Checks that tracked events reach the server only while MIXPANEL_API_URL is set, judged by each
 * call's result and the lines the server prints.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace PowerTrackMobile.Tests
{
	public class AnalyticsTests : AppHarness
	{
		/// <summary>
		/// Runs the main loop via WaitFor until the call ends, so a hung call fails after ten
		/// seconds.
		/// </summary>
		static bool Sent(Task<bool> tracking)
		{
			WaitFor(() => tracking.IsCompleted, "the tracking call");
			return tracking.Result;
		}

		[Fact]
		public void TrackedStepReachesServerOnlyWhenConfigured()
		{
			StartApp();
			var printed = new StringWriter();
			var console = Console.Out;
			// SetOut is process-wide, so this also catches the server's printing from its own
			// thread.
			Console.SetOut(printed);
			try
			{
				Environment.SetEnvironmentVariable("MIXPANEL_API_URL", Server.BaseAddress);
				Assert.True(Sent(Global.MixpanelClient.TrackAsync("Menu Item Selected", new { Menu_Item = "Sites", siteID = 101 })));
				Assert.Contains("analytics /track: {\"event\":\"Menu Item Selected\"", printed.ToString());
				Assert.Contains("\"Menu Item\":\"Sites\",\"Site ID\":101", printed.ToString());

				// A reply other than "1" does not count as sent.
				Environment.SetEnvironmentVariable("MIXPANEL_API_URL", Server.BaseAddress + "api");
				Assert.False(Sent(Global.MixpanelClient.TrackAsync("Logout", new { User = "demo" })));

				// So the last check sees only the unconfigured call's output.
				printed.GetStringBuilder().Clear();
				Environment.SetEnvironmentVariable("MIXPANEL_API_URL", null);
				Assert.False(Sent(Global.MixpanelClient.TrackAsync("Logout", new { User = "demo" })));
				Assert.Equal(string.Empty, printed.ToString());
			}
			finally
			{
				Console.SetOut(console);
			}
		}
	}
}
