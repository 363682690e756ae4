/*
 * Formats one WeatherItem for display, treating its temperatures as Fahrenheit and converting them
 * to Celsius when Settings.TemperatureUnits is "C". Each getter reads the setting afresh, so a
 * change of units shows on the next read.
 */
using System;
using System.Text;
using PowerTrackMobile.ViewModels;
using PowerTrackMobile.Models;
using PowerTrackMobile.Localization;
using PowerTrackMobile.Utilities;

namespace PowerTrackMobile.ViewModels
{
	internal class WeatherItemViewModel : BaseViewModel
	{
		/// <summary>
		/// The parameterless constructor fills this with an empty WeatherItem, so the getters have
		/// an object to read.
		/// </summary>
		WeatherItem _weatherItem;
		public string CurrentTemperature
		{
			get { 
				// With no current reading, the property returns null rather than a label holding
				// only the prefix.
				if (_weatherItem.CurrentTemperature != null) {
					var stringBuilder = new StringBuilder (AppResources.CurrentTemperaturePrefix);

					if (Settings.TemperatureUnits.Equals ("C")) {
						// Converts to Celsius and rounds to a whole number. For example, 68 gives
						// (68 - 32) * 5/9 = 20, shown as 20 followed by the Celsius suffix, and
						// 5.0/9.0 keeps the division in floating point.
						stringBuilder.Append (Math.Round ((_weatherItem.CurrentTemperature.Value - 32) * (5.0 / 9.0)).ToString ());
						stringBuilder.Append (AppResources.CelsiusSuffix);
					} else if (Settings.TemperatureUnits.Equals ("F")) {
						stringBuilder.Append (_weatherItem.CurrentTemperature.ToString ());
						stringBuilder.Append (AppResources.FerinheightSuffix);
					}
					// If the unit setting is neither C nor F, only the prefix is returned.
					return stringBuilder.ToString ();
				} else {
					return null;
				}
			}
		}
		public string LowTemperature
		{
			get { 
				var stringBuilder = new StringBuilder (AppResources.LowTemperaturePrefix);

				if (Settings.TemperatureUnits.Equals ("C")) {
					stringBuilder.Append (Math.Round ((_weatherItem.LowTemperature - 32) * (5.0/9.0)).ToString ());
					stringBuilder.Append (AppResources.CelsiusSuffix);
				} else if (Settings.TemperatureUnits.Equals ("F")) {
					stringBuilder.Append (_weatherItem.LowTemperature.ToString ());
					stringBuilder.Append (AppResources.FerinheightSuffix);
				}
					
				return stringBuilder.ToString();
			}
		}
		public string HighTemperature
		{
			get { 
				var stringBuilder = new StringBuilder (AppResources.HighTemperaturePrefix);

				if (Settings.TemperatureUnits.Equals ("C")) {
					stringBuilder.Append (Math.Round ((_weatherItem.HighTemperature - 32) * (5.0/9.0)).ToString ());
					stringBuilder.Append (AppResources.CelsiusSuffix);
				} else if (Settings.TemperatureUnits.Equals ("F")) {
					stringBuilder.Append (_weatherItem.HighTemperature.ToString ());
					stringBuilder.Append (AppResources.FerinheightSuffix);
				}
					
				return stringBuilder.ToString();
			}
		}
		public string Condition
		{
			get { return _weatherItem.Condition; }
		}
		public string ConditionImgURL
		{
			get { return _weatherItem.ConditionImgURL; }
		}
		public string DayOfWeather
		{
			// Formatted with the "D" specifier in the culture from Settings.Locale, so the text
			// follows the app's locale setting.
			get { return _weatherItem.DayOfWeather.ToString ("D", Settings.Locale); }
		}
		public WeatherItemViewModel()
		{
			_weatherItem = new WeatherItem ();
		}
		public WeatherItemViewModel(WeatherItem wItem)
		{
			_weatherItem = wItem;
		}
	}
}
