using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PowerTrackMobile.Localization
{
	/// <summary>
	/// XAML markup for a text from AppResources in the app's current language, e.g.
	/// Title="{i18n:Translate Text=MenuPageTitle}". A missing key shows the key itself.
	/// </summary>
	[ContentProperty("Text")]
	public class TranslateExtension : IMarkupExtension
	{
		public string Text { get; set; }

		public object ProvideValue(IServiceProvider serviceProvider)
		{
			if (Text == null)
				return string.Empty;

			return AppResources.ResourceManager.GetString(Text, AppResources.Culture) ?? Text;
		}
	}
}
