using System.ComponentModel;
using Xamarin.Forms;

using PowerTrackMobile.ViewModels;

namespace PowerTrackMobile
{
	public partial class LoginPage : ContentPage
	{
		public LoginPage ()
		{
			InitializeComponent();

			((LoginViewModel)BindingContext).PropertyChanged += LoginPropertyChanged;
		}

		/// <summary>
		/// A successful sign-in replaces the whole app page with the main menu and site list.
		/// </summary>
		void LoginPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "LoggedIn" && ((LoginViewModel)sender).LoggedIn)
			{
				Application.Current.MainPage = new MainPage();
			}
		}
	}
}
