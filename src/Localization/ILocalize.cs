/*
 * Contract for getting the current culture and region, and for setting the locale.
 */
using System.Globalization;
using System.Resources;
namespace PowerTrackMobile.Localization {
    public interface ILocalize {
        CultureInfo GetCurrentCultureInfo();
        RegionInfo GetCurrentRegionInfo();
        void SetLocale(CultureInfo ci);
    }
}
