using System;

namespace PowerTrackMobile.Models
{
    /*
     * The following are for the menu items the user can click on the side menu of the app.
     */

    public class MenuItem
    {
        public string Title { get; set; }
        public string Detail { get; set; }
        /// <summary>
        /// Page type that the side menu opens when this entry is picked.
        /// </summary>
        public Type TargetType { get; set; }
        public string IconSource { get; set; }
    }
}
