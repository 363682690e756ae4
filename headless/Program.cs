using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace PowerTrackMobile.Headless
{
	/// <summary>
	/// The app's head for the headless stand-in device, as a Droid or iOS head would be: it starts
	/// the shared App and keeps it running until its input ends.
	/// </summary>
	public static class Program
	{
		public static void Main(string[] args)
		{
			var app = Start();
			Console.WriteLine(ShownPage(app.MainPage).Title);

			// The main thread runs the app's loop until the input ends.
			var input = Task.Run(() =>
			{
				while (Console.ReadLine() != null)
				{
				}
			});
			while (!input.IsCompleted)
			{
				HeadlessForms.Forms.Run(TimeSpan.FromMilliseconds(50));
			}

			app.SendSleep();
		}

		/// <summary>
		/// Sets up the stand-in device, so that this head's services are found.
		/// </summary>
		public static void Init()
		{
			HeadlessForms.Forms.Init();
		}

		/// <summary>
		/// Starts the app on the stand-in device and lays its page out at a phone's size.
		/// </summary>
		public static App Start()
		{
			Init();
			var app = new App();
			app.SendStart();
			app.MainPage.Layout(new Rectangle(Point.Zero, HeadlessForms.Forms.ScreenSize));
			return app;
		}

		/// <summary>
		/// The page a user sees: inside a master-detail page its detail, inside a navigation or
		/// tabbed page its current page.
		/// </summary>
		public static Page ShownPage(Page page)
		{
			if (page is MasterDetailPage masterDetail)
				return ShownPage(masterDetail.Detail);
			if (page is NavigationPage navigation)
				return ShownPage(navigation.CurrentPage);
			if (page is TabbedPage tabbed && tabbed.CurrentPage != null)
				return ShownPage(tabbed.CurrentPage);
			return page;
		}
	}
}
