/*
 * Wraps one SiteItem for display in the site list. Reads and writes go straight through to the
 * wrapped model. It also derives an alert flag and a one-character key that the site list uses to
 * group sites.
 */
using PowerTrackMobile.ViewModels;
using Xamarin.Forms;
using System;
using PowerTrackMobile.Models;


namespace PowerTrackMobile.ViewModels
{
    class SiteItemViewModel : BaseViewModel
    {
        #region Fields

        /// <summary>
        /// This is the model passed to the constructor, held by reference, so the setters change
        /// that same object.
        /// </summary>
        private SiteItem sItem;

        #endregion

        #region Public Properties
        public uint AlertCount
        {
            get { return sItem.AlertCount; }
            private set {
                if (value != sItem.AlertCount)
                {
                    // ShowAlertImage only flips when the count moves to or away from zero, so it
                    // is notified only then. For example, 3 to 5 leaves it unchanged, while 0 to 2
                    // or 4 to 0 changes it.
                    if (sItem.AlertCount == 0 || value == 0)
                    {
                        sItem.AlertCount = value;
                        OnPropertyChanged("ShowAlertImage");
                    } else
                    {
                        sItem.AlertCount = value;
                    }
                    OnPropertyChanged("AlertCount");
                }
            }
        }

        public uint SiteID
        {
            get { return sItem.SiteID; }
            private set
            {
                if (value != sItem.SiteID)
                {
                    sItem.SiteID = value;
                    OnPropertyChanged("SiteID");
                }
            }
        }

        public string SiteName
        {
            get { return sItem.SiteName; }
            private set
            {
                if (value != sItem.SiteName)
                {
                    sItem.SiteName = value;
                    OnPropertyChanged("SiteName");
                }
            }
        }

        public bool ShowAlertImage
        {
            get { return (AlertCount != 0); }
        }

        public string ShortName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(sItem.SiteName))
                    return "?";
                // Finds the first ASCII letter or digit in the upper-cased name, so leading spaces
                // or symbols are skipped. For example, "  #12 North" gives "1". A blank name, or
                // one with no such character, gives "?".
                var index = sItem.SiteName.ToUpper().IndexOfAny(("0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ").ToCharArray());
                if (index == -1)
                    return "?";
                else
                    return sItem.SiteName[index].ToString().ToUpper();
            }
        }
        #endregion

        #region Constructor
        public SiteItemViewModel()
        {
        }

        /// <summary>
        /// Stores the reference without copying it.
        /// </summary>
        public SiteItemViewModel(SiteItem siteItem)
        {
            sItem = siteItem;
        }
        #endregion
    }
}
