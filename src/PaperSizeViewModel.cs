/*
 * Wraps one PaperSizeData for binding, exposes its form name as DisplayName, and raises
 * PropertyChanged when either is set.
 */
using System;

using TouchBasedUI.Common;
using System.ComponentModel;

namespace TouchBasedUI
{
    public class PaperSizeViewModel : INotifyPropertyChanged
    {
        PaperSizeData _data;

        #region ctor
        public PaperSizeViewModel(PaperSizeData data)
        {
            this.Data = data;
        }
        #endregion

        #region props
        public PaperSizeData Data
        {
            get
            {
                return _data;
            }
            set
            {
                // Replacing Data can change the name too, so both notifications are raised.
                _data = value;
                OnPropertyChanged("Data");
                OnPropertyChanged("DisplayName");
            }
        }
        public string DisplayName
        {
            get
            {
                return _data.szFormName;
            }
            set
            {
                // Writes into the wrapped object itself, so another view model holding the same
                // object sees the new name without being notified.
                _data.szFormName = value;
                OnPropertyChanged("DisplayName");
            }
        }
        public Boolean ReadOnly
        {
            get
            {
                // Always false, so no item is blocked from Update or Delete.
                return false;
            } 
        }
        #endregion

        #region Notify interface implementation
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string property)
        {
            // The event is null while nothing is subscribed.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
        #endregion
    }
}
