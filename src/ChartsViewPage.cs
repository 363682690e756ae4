 /*
  * Builds a row of duration buttons from the bound ChartViewModel, highlights the chosen one,
  * sends analytics events for duration changes, calendar taps and plot swipes, moves the view
  * model's StartDate by one duration period when the plot is swiped sideways, and rearranges the
  * grid between landscape and portrait. FillDurationsBar needs BindingContext to be set first; it
  * picks the first duration by calling the click handler and running the command. The size fields
  * let layout be rebuilt only when the size changes, and the pan fields carry totals from running
  * gesture updates to the completed one.
  */
 using System;
 using Mixpanel;
 using PowerTrackMobile.Utilities;
 using PowerTrackMobile.ViewModels;
 using Xamarin.Forms;
 using Xamarin.Forms.Xaml;
 
 namespace PowerTrackMobile
 {
     public partial class ChartsViewPage : ContentPage
     {
 		/// <summary>
 		/// width and height hold the last size handled by OnSizeAllocated; movedX and movedY hold
 		/// the latest pan totals, which the Completed update reads instead of its own totals.
 		/// </summary>
 		private double width, height, movedX, movedY;
 
         public ChartsViewPage()
         {
             InitializeComponent();
         }
 
 		/// <summary>
 		/// Appends one button per pair, using Item1 as the command parameter and Item2 as the
 		/// label. It does nothing when BindingContext is null, and each further call adds buttons
 		/// without clearing the old ones.
 		/// </summary>
 		public void FillDurationsBar()
 		{
 		    if (BindingContext != null)
 		    {
 		        var viewModel = BindingContext as ChartViewModel;
 
                 foreach (var pair in viewModel.DurationsAvailable)
                 {
                     var durationButton = new Button
                     {
                         Text = pair.Item2,
                         Command = viewModel.DurationSelectedCommand,
                         CommandParameter = pair.Item1,
                         WidthRequest = Device.OnPlatform(100, 100, 100),
                         BackgroundColor = (Color)Application.Current.Resources["PrimaryColor"]
                     };
 
                     // The Clicked handler runs alongside the Command, so each press both restyles
                     // the bar and selects the duration.
                     durationButton.Clicked += DurationButtonClicked;
 
                     DurationsBar.Children.Add(durationButton);
 
                     // Only the first button added meets this test, so it is highlighted and its
                     // duration run, and the chart opens on the first listed duration.
                     if (DurationsBar.Children.Count == 1)
                     {
                         DurationButtonClicked(durationButton, new EventArgs());
 
                         if (viewModel.DurationSelectedCommand.CanExecute(pair.Item1))
                         {
                             viewModel.DurationSelectedCommand.Execute(pair.Item1);
                         }
                     }
                 }
             }
 		}
 
 		/// <summary>
 		/// Sets every Button in the sender's StackLayout back to PrimaryColor and then paints the
 		/// sender AccentColor. The event is tracked only if some button was not PrimaryColor. The
 		/// first call from FillDurationsBar finds none, so it tracks nothing, while pressing the
 		/// already highlighted button does count.
 		/// </summary>
 		void DurationButtonClicked(object sender, EventArgs e)
 		{
 		    var button = sender as Button;
 		    var changedColor = false;
 
 		    foreach (View durationButton in (((StackLayout)button.Parent).Children))
 			{
				// The exact type check skips subclasses of Button as well as other views.
				if (durationButton.GetType() == typeof(Button) && durationButton.BackgroundColor != (Color)Application.Current.Resources["PrimaryColor"])
				{
				    changedColor = true;
				    ((Button) durationButton).BackgroundColor = (Color)Application.Current.Resources["PrimaryColor"];
				}
 			}
 
 		    if (changedColor)
 		    {
 		        Global.MixpanelClient.TrackAsync("Chart Duration Changed", new
 		        {
                     time = DateTime.UtcNow,
 		            locale = Utilities.Settings.Locale.ToString(),
                     server = Utilities.Settings.Server.Name,
                     username = Utilities.Settings.Username,
                     duration = button.CommandParameter
                 });
 		    }
 
 			button.BackgroundColor = (Color)Application.Current.Resources["AccentColor"];
  		}
 
 		void CalendarTapped(object sender, EventArgs e)
   		{
            Global.MixpanelClient.TrackAsync("Chart Calendar Tapped", new
            {
                time = DateTime.UtcNow,
                locale = Utilities.Settings.Locale.ToString(),
                server = Utilities.Settings.Server.Name,
                username = Utilities.Settings.Username,
                startDate = StartDatePicker.Date
            });

            // Focus is queued on the main thread to bring up the start date picker.
            Device.BeginInvokeOnMainThread(() => StartDatePicker.Focus());
 		}
 		
 		public void PlotPanUpdated(object sender, PanUpdatedEventArgs e)
 		{
 		    // A Completed update is judged from the totals stored by the last Started or Running
 		    // update.
 		    if (e.StatusType == GestureStatus.Started || e.StatusType == GestureStatus.Running)
 		    {
 		        movedX = e.TotalX;
 		        movedY = e.TotalY;
 		    }
 		    else if (e.StatusType == GestureStatus.Completed && Math.Abs(movedX) > Math.Abs(movedY))
 		    {
 		        // Only mostly horizontal drags longer than 10 units count. For example, totals
 		        // (-40, 12) give a forward swipe, while (8, 2) are ignored.
 		        if (Math.Abs(movedX) > 10)
 		        {
 		            var viewModel = BindingContext as ChartViewModel;
 
 		            // Lifetime has no period to step through, so swipes are dropped before any
 		            // tracking.
 		            if (viewModel.Duration.ToLower() == "lifetime")
 		            {
		                return;
 		            }
 
 		            // A positive X total, a drag to the right, moves back in time.
 		            if (movedX > 0)
 		            {
 		                Global.MixpanelClient.TrackAsync("Plot Swipped", new
 		                {
 		                    time = DateTime.UtcNow,
 		                    locale = Utilities.Settings.Locale.ToString(),
 		                    server = Utilities.Settings.Server.Name,
 		                    username = Utilities.Settings.Username,
 		                    direction = "Back",
 		                    startDate = viewModel.StartDate,
 		                    siteID = viewModel.SiteID,
 		                    chartType = viewModel.ChartType
 		                });
 
 		                // Any duration not listed here leaves StartDate as it was, though the
 		                // swipe was already tracked.
 		                switch (viewModel.Duration)
 		                {
                             case "day":
                                 viewModel.StartDate = viewModel.StartDate.AddDays(-1);
                                 break;
                             case "fiveday":
                                 viewModel.StartDate = viewModel.StartDate.AddDays(-5);
                                 break;
                             case "week":
                                 viewModel.StartDate = viewModel.StartDate.AddDays(-7);
                                 break;
                             case "month":
                                 viewModel.StartDate = viewModel.StartDate.AddMonths(-1);
                                 break;
                             case "year":
                                 viewModel.StartDate = viewModel.StartDate.AddYears(-1);
                                 break;
                         }
 		            }
 		            else
 		            {
                         Global.MixpanelClient.TrackAsync("Plot Swipped", new
                         {
                             time = DateTime.UtcNow,
                             locale = Utilities.Settings.Locale.ToString(),
                             server = Utilities.Settings.Server.Name,
                             username = Utilities.Settings.Username,
                             direction = "Forward",
                             startDate = viewModel.StartDate,
                             siteID = viewModel.SiteID,
                             chartType = viewModel.ChartType
                         });
 
 		                // Now is only a default. For an unlisted duration it stays Now, so the
 		                // test below fails and nothing moves.
 		                var newStartDate = DateTime.Now;
 
 		                switch (viewModel.Duration)
 		                {
                             case "day":
                                 newStartDate = viewModel.StartDate.AddDays(1);
                                 break;
                             case "fiveday":
                                 newStartDate = viewModel.StartDate.AddDays(5);
                                 break;
                             case "week":
                                 newStartDate = viewModel.StartDate.AddDays(7);
                                 break;
                             case "month":
                                 newStartDate = viewModel.StartDate.AddMonths(1);
                                 break;
                             case "year":
                                 newStartDate = viewModel.StartDate.AddYears(1);
                                 break;
                         }
 
 		                // A forward step is applied only if the new start is at least a day before
 		                // now. With now at noon on day 10, a start of day 8 midnight steps to day
 		                // 9 (36 hours back) and is applied, while day 9 would step to day 10
 		                // midnight (12 hours) and is refused.
 		                if (DateTime.Now - newStartDate >= TimeSpan.FromDays(1))
 		                {
 		                    viewModel.StartDate = newStartDate;
 		                }
 		            }
 		        }
 		    }
 		}
 
 		protected override void OnSizeAllocated(double width, double height)
 		{
 			base.OnSizeAllocated(width, height);
 
 			// The same size may be allocated repeatedly, and this check avoids clearing and
 			// re-adding the children each time.
 			if (width != this.width || height != this.height)
 			{
 				this.width = width;
 				this.height = height;
 
 				// Landscape puts OptionsStack in column 0, row 1, beside the plot, and stacks the
 				// duration and date controls vertically.
 				if (width > height)
 				{
					// Clearing first stops views being added twice. The four plot-area views share
					// cell (1,1) and are layered in the order added.
					OuterGrid.Children.Clear();

                    OuterGrid.Children.Add(OptionsStack, 0, 1);
					OuterGrid.Children.Add(LoadingIndicator, 1, 1);
					OuterGrid.Children.Add(Plot, 1, 1);
					OuterGrid.Children.Add(PlotOverlay, 1, 1);
					OuterGrid.Children.Add(LoadFailedLabel, 1, 1);
					
					DurationsScroll.Orientation = ScrollOrientation.Vertical;
					DurationsBar.Orientation = StackOrientation.Vertical;
					DateStack.Orientation = StackOrientation.Vertical;
				}
 				else
 				{
					// Portrait moves OptionsStack to column 1, row 0, above the plot, and lays the
					// controls out horizontally.
					OuterGrid.Children.Clear();
                    
					OuterGrid.Children.Add(OptionsStack, 1, 0);
					OuterGrid.Children.Add(LoadingIndicator, 1, 1);
					OuterGrid.Children.Add(Plot, 1, 1);
					OuterGrid.Children.Add(PlotOverlay, 1, 1);
					OuterGrid.Children.Add(LoadFailedLabel, 1, 1);
					
					DurationsScroll.Orientation = ScrollOrientation.Horizontal;
					DurationsBar.Orientation = StackOrientation.Horizontal;
					DateStack.Orientation = StackOrientation.Horizontal;
				}
 			}
 		}
 	}
 }
