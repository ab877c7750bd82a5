/*
 * Wraps one PinnedButton model for display, copying its title, action, icon background and icon
 * path into fields whose properties raise PropertyChanged on every set. The constructor reads the
 * model only once. Later edits change these fields, not the PinnedButton, although the model stays
 * reachable through Button.
 */
using System;
using System.ComponentModel;
using System.Windows.Media;
using System.Windows;

using RetroUIStart.Models;
namespace RetroUIStart.ViewModels
{
    public class PinnedButtonViewModel : INotifyPropertyChanged
    {
        private ImageSource _isource;
        private string _maction;
        private  Visibility _mbuttonvisibility;
        private SolidColorBrush _miconbg;
        private string _miconpath;
        private Visibility _mmodevisibility;
        private string _mname;

        /// <summary>
        /// ButtonVisibility is not assigned here, so it keeps the enum default, Visibility.Visible
        /// (value 0), while ModeVisibility starts Collapsed.
        /// </summary>
        public PinnedButtonViewModel(PinnedButton button, RetroUIData data)
        {
            Button = button;
            RetroUIData = data;
            _mname = button.Title;
            _maction = button.Action;

            _mmodevisibility = Visibility.Collapsed;
            // IconPath is copied only when a background exists. A button whose IconBG is null
            // therefore gets a transparent brush, and its IconPath stays null even if the model
            // has one.
            if (button.IconBG != null)
            {
                _miconbg = button.IconBG;
                _miconpath = button.IconPath;
            }
            else
            {
                // This gives the IconBG binding a brush instead of null.
                _miconbg=new SolidColorBrush(Colors.Transparent);
            }


        }
        public PinnedButton Button { get; set; }

        public RetroUIData RetroUIData { get; set; }
        public Visibility ButtonVisibility
        {
            get { return _mbuttonvisibility; }
            // Every setter raises its notification even when the new value equals the old one.
            set { _mbuttonvisibility = value; OnPropertyChanged("ButtonVisibility"); }
        }
        public Visibility ModeVisibility
        {
            get { return _mmodevisibility; }
            set { _mmodevisibility = value; OnPropertyChanged("ModeVisibility"); }
        }

       

        public SolidColorBrush IconBG
        {
            get { return _miconbg; }
            set { _miconbg = value; OnPropertyChanged("IconBG"); }
        }
        public string IconPath
        {
            get { return _miconpath; }
            set { _miconpath = value; OnPropertyChanged("IconPath"); }
        }

        public string Name
        {
            get { return _mname; }
            set { _mname = value; OnPropertyChanged("Name"); }
        }
        public string Action
        {
            get { return _maction; }
            set { _maction = value; OnPropertyChanged("Action"); }
        }
        /// <summary>
        /// Nothing in the constructor sets this, so it stays null until assigned.
        /// </summary>
        public ImageSource ISource
        {
            get { return _isource; }
            set { _isource = value; OnPropertyChanged("ISource"); }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // This uses the same local-copy pattern as the list view model, so a subscriber
            // detaching mid-call does not cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) { handler(this, e); }
        }
        public void OnPropertyChanged(string p)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(p));
        }
    }
}
