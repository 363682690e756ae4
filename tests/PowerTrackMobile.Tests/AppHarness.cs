using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using PowerTrackMobile.Headless;
using PowerTrackMobile.Utilities;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PowerTrackMobile.Tests
{
	/// <summary>
	/// Starts the stand-in server on a free loopback port and the app as the head does, with the
	/// app's settings in a file of this test's own, pointed at that server.
	/// </summary>
	public abstract class AppHarness : IDisposable
	{
		readonly string settingsFile = Path.Combine(Path.GetTempPath(), "powertrack-tests-" + Guid.NewGuid().ToString("N") + ".txt");

		protected AppHarness()
		{
			Environment.SetEnvironmentVariable("PLUGIN_SETTINGS_FILE", settingsFile);
			Environment.SetEnvironmentVariable("MIXPANEL_API_URL", null);
			// Settings need the device, so it is set up before a test changes them.
			Program.Init();

			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			Server = new PowerTrackServer.Server(port);
			Server.Start();
			TestServer = new ServerInfo("Test", Server.BaseAddress);
			Settings.Server = TestServer;
		}

		protected PowerTrackServer.Server Server { get; }

		protected ServerInfo TestServer { get; }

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
		/// The page last pushed on the main page's navigation stack.
		/// </summary>
		protected Page Pushed => ((NavigationPage)((MainPage)App.MainPage).Detail).CurrentPage;

		/// <summary>
		/// Starts the app and signs in on its LoginPage as a user would.
		/// </summary>
		protected MainPage SignIn(string username = "demo", string password = "solar123", bool stayLoggedIn = false)
		{
			StartApp();
			return SignInOn((LoginPage)App.MainPage, username, password, stayLoggedIn);
		}

		protected MainPage SignInOn(LoginPage login, string username = "demo", string password = "solar123", bool stayLoggedIn = false)
		{
			login.FindByName<Entry>("UsernameEntry").Text = username;
			login.FindByName<Entry>("PasswordEntry").Text = password;
			login.FindByName<Switch>("StayLoggedInSwitch").IsToggled = stayLoggedIn;
			login.FindByName<Button>("LoginButton").SendClicked();
			WaitFor(() => App.MainPage is MainPage, "the main page");
			return (MainPage)App.MainPage;
		}

		/// <summary>
		/// Signs in and taps a site in the site list, as a user opens it.
		/// </summary>
		protected SitePage OpenSite(string siteName = "Abbott Farm")
		{
			SignIn();
			var list = (SiteListPage)Shown;
			var view = list.FindByName<ListView>("SitesList");
			WaitFor(() => view.TemplatedItems.Count > 0, "the sites");
			for (int group = 0; group < view.TemplatedItems.Count; group++)
			{
				var items = Group(view, group);
				for (int index = 0; index < items.Count; index++)
					if (Texts(items[index]).Contains(siteName))
						view.NotifyRowTapped(group, index, items[index]);
			}
			return (SitePage)Pushed;
		}

		/// <summary>
		/// The cells of one group of a grouped list.
		/// </summary>
		protected static ITemplatedItemsList<Cell> Group(ListView view, int group)
		{
			return ((ITemplatedItemsList<Cell>)view.TemplatedItems).GetGroup(group);
		}

		/// <summary>
		/// Every element of a type in an element and what it holds, in order.
		/// </summary>
		protected static List<T> All<T>(Element element) where T : Element
		{
			var found = new List<T>();
			if (element is T match)
				found.Add(match);
			foreach (var child in ((IElementController)element).LogicalChildren)
				found.AddRange(All<T>(child));
			return found;
		}

		/// <summary>
		/// The texts of every label in an element, in order.
		/// </summary>
		protected static List<string> Texts(Element element)
		{
			return All<Label>(element).Select(label => label.Text).ToList();
		}

		/// <summary>
		/// Runs the device's main loop, up to ten seconds, until the app reaches a condition.
		/// </summary>
		protected static void WaitFor(Func<bool> condition, string what)
		{
			var deadline = DateTime.UtcNow.AddSeconds(10);
			while (!condition())
			{
				if (DateTime.UtcNow > deadline)
					throw new TimeoutException("Timed out waiting for " + what);
				HeadlessForms.Forms.Run(TimeSpan.FromMilliseconds(20));
			}
		}

		/// <summary>
		/// The server is left running: pages of this test may still be loading from it, and the
		/// app, like a device, has no answer to a server that goes away mid-load.
		/// </summary>
		public virtual void Dispose()
		{
			Environment.SetEnvironmentVariable("MIXPANEL_API_URL", null);
			File.Delete(settingsFile);
		}
	}
}
