using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace PowerTrackMobile.ViewModels
{
    /// <summary>
    /// Change notification and the busy state that every view model shares.
    /// </summary>
    class BaseViewModel : INotifyPropertyChanged
    {
        #region Fields

        private bool _isLoading;

        #endregion

        #region Public Properties

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// True while the view model waits for the server.
        /// </summary>
        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                if (value != _isLoading)
                {
                    _isLoading = value;
                    OnPropertyChanged("IsLoading");
                    OnPropertyChanged("IsLoaded");
                }
            }
        }

        /// <summary>
        /// The opposite of <see cref="IsLoading"/>, for controls usable only when nothing loads.
        /// </summary>
        public bool IsLoaded
        {
            get { return !_isLoading; }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Raises PropertyChanged; an empty name means every property changed.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
