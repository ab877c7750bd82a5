/*
 * A bindable record for one pinned entry: title, action string, icon image and path, icon
 * background brush, file type and a position number. Each setter compares the new value with the
 * stored one and raises PropertyChanged, carrying the property's name, only on a real change, so
 * WPF bindings refresh without redundant notifications. No setter validates its input, and null is
 * stored like any other value.
 */
using System;
using System.Windows.Media;
using System.ComponentModel;

namespace RetroUIStart.Models
{
    public class PinnedButton : INotifyPropertyChanged
    {
        private string _mAction;
        private int _mFiletype;
        private ImageSource _mIcon;
        private SolidColorBrush _mIconbg;
        private string _mIconpath;
        private string _mTitle;
        private int _mTvposition;

        public SolidColorBrush IconBG
        {
            get
            {
                return this._mIconbg;
            }
            set
            {
                // object.Equals tolerates null on either side, so clearing to null or setting from
                // null both work, while assigning the value already held raises nothing.
                if (object.Equals(this._mIconbg, value))
                {
                    return;
                }
                this._mIconbg = value;
                // The name passed here must match the property name exactly, or bound controls
                // will not refresh.
                this.OnPropertyChanged(new PropertyChangedEventArgs("IconBG"));
            }
        }

        public ImageSource Icon
        {
            get
            {
                return this._mIcon;
            }
            set
            {
                if (object.Equals(this._mIcon, value))
                {
                    return;
                }
                this._mIcon = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs("Icon"));
            }
        }

        public string IconPath
        {
            get { return _mIconpath; }
            set
            {
                // String inequality compares content, so an equal string from another source does
                // not raise the event.
                if (this._mIconpath != value)
                {
                    this._mIconpath = value;
                    this.OnPropertyChanged(new PropertyChangedEventArgs("IconPath"));
                }

            }
        }

        public int FileType
        {
            get
            {
                return _mFiletype;
            }
            set
            {
                // FileType and TVPosition accept any int without a range check and read 0 until
                // first set.
                if (_mFiletype != value)
                {
                    _mFiletype = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("FileType"));
                }
            }
        }

        public int TVPosition
        {
            get
            {
                return _mTvposition;
            }
            set
            {
                if (_mTvposition != value)
                {
                    _mTvposition = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("TVPosition"));
                }
            }
        }



        public string Title
        {
            get { return _mTitle; }
            set
            {
                if (_mTitle != value)
                {
                    _mTitle = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("Title"));
                }
            }
        }

        public string Action
        {
            get
            {
                return this._mAction;
            }
            set
            {
                if (this._mAction != value)
                {
                    this._mAction = value;
                    this.OnPropertyChanged(new PropertyChangedEventArgs("Action"));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // Copying the delegate to a local keeps the null check and the call on the same list,
            // even if the last handler unsubscribes in between.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

    }
}
