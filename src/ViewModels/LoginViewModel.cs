using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Input;
using PowerTrackMobile.Services;
using PowerTrackMobile.Utilities;
using Xamarin.Forms;

namespace PowerTrackMobile.ViewModels
{
	class LoginViewModel : BaseViewModel
	{
		#region Fields

		string _username;
		string _password;
		bool _stayLoggedIn;
		string _errorMessage;
		bool _loggedIn;

		#endregion

		#region Public Properties

		public string Username
		{
			get { return _username; }
			set
			{
				if (value != _username)
				{
					_username = value;
					OnPropertyChanged("Username");
				}
			}
		}

		public string Password
		{
			get { return _password; }
			set
			{
				if (value != _password)
				{
					_password = value;
					OnPropertyChanged("Password");
				}
			}
		}

		public bool StayLoggedIn
		{
			get { return _stayLoggedIn; }
			set
			{
				if (value != _stayLoggedIn)
				{
					_stayLoggedIn = value;
					OnPropertyChanged("StayLoggedIn");
				}
			}
		}

		public string ErrorMessage
		{
			get { return _errorMessage; }
			set
			{
				if (value != _errorMessage)
				{
					_errorMessage = value;
					OnPropertyChanged("ErrorMessage");
					// ErrorTrue is computed from ErrorMessage, so it has to be notified together
					// with it.
					OnPropertyChanged("ErrorTrue");
				}
			}
		}

		public bool ErrorTrue
		{
			get { return !string.IsNullOrEmpty(ErrorMessage); }
		}

		public bool LoggedIn
		{
			get { return _loggedIn; }
			set
			{
				if (value != _loggedIn)
				{
					_loggedIn = value;
					OnPropertyChanged("LoggedIn");
				}
			}
		}

		public IList<ServerInfo> ServersSupported
		{
			get { return Global.AvaliableServers; }  
		}

		public int SelectedServer
		{
			get
			{
				// Returns -1 when the stored server is not in the list. The setter indexes the
				// list directly, so it needs a valid index.
				return ServersSupported.IndexOf(Settings.Server);
			}

			set
			{
				if (value != SelectedServer)
				{
					Settings.Server = ServersSupported[value];
					OnPropertyChanged("SelectedServer");
				}
			}
		}

		public IList<CultureInfo> LocalesSupported
		{
			get { return Global.AvailableLocales; }
		}

		public int SelectedLocale
		{
			get
			{
				// Returns -1 when the stored locale is not in the list. The setter needs a valid
				// index.
				return LocalesSupported.IndexOf(Settings.Locale);
			}

			set
			{
				if (value != SelectedLocale)
				{
					Settings.Locale = LocalesSupported[value];
					OnPropertyChanged("SelectedLocale");
				}
			}
		}

		#endregion

		#region Constructor

		public LoginViewModel()
		{
			//Sets the initial values to the current credentials
			Username = Settings.Username;
			Password = Settings.Password;

			//Sets the command to run when logging in
			LoginCommand = new Command(LoginUser);
		}
		#endregion
		
		#region Commands

		/// <summary>
		/// Gets logs the user in asynchronously.
		/// </summary>
		/// <value>The login command.</value>
		public ICommand LoginCommand { get; protected set; }


		#endregion

		#region Private Methods

		/// <summary>
		/// Tries to login with the given id and password. If the login is successful, it sets the login result property
		/// to true and stores the username and password with the helpers. If the login is unsuccessful, it clears out
		/// hte password field and asks the user to try again.
		/// </summary>
		public async void LoginUser()
		{
			try
			{
				// The lowercased username is saved before the request, so it is kept even when
				// login fails. A null Username throws here, and the catch turns that into the
				// generic login error.
				Settings.Username = Username.ToLower();
				IsLoading = true;
				var lresponse = await PowerTrackService.LoginAsync(Username.ToLower(), Password);
				// Only code 2000 counts as success. Any other code shows the description the
				// service returned.
				if (lresponse.Code == 2000)
				{
					Settings.Password = Password;
					Settings.StayLoggedIn = StayLoggedIn;
					LoggedIn = true;
				}
				else
				{
					LoggedIn = false;
					// On failure the password is cleared both on screen and in settings, so a
					// rejected password is never kept.
					Password = string.Empty;
					Settings.Password = string.Empty;
					ErrorMessage = lresponse.Description;
				}
			}
			catch
			{
				LoggedIn = false;
				Password = string.Empty;
				Settings.Password = string.Empty;
				ErrorMessage = Localization.AppResources.LoginError;
			}
			finally {
				// This runs after success, rejection and exceptions alike, so every attempt is
				// tracked. The call is not awaited. Username_Logged_In is null unless the login
				// succeeded.
				Global.MixpanelClient.TrackAsync("Login Attempt", new {
					Time_Utc = DateTime.UtcNow,
					Stay_Logged_In = Settings.StayLoggedIn,
					Login_Success = LoggedIn,
					Username_Tried = Username,
					ServerName = Settings.Server.Name,
					Locale = Settings.Locale.ToString(),
					Username_Logged_In = LoggedIn ? Settings.Username : null,
				});
				IsLoading = false;
			}
		}
		#endregion
	}
}
