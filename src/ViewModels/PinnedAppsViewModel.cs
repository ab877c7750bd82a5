/*
 * Holds the list of pinned-button view models that a view can bind to, plus the RetroUIData object
 * handed in at construction. The list starts empty and nothing here adds to it. Additions and
 * removals are announced by the ObservableCollection itself, not through PropertyChanged.
 */
using System.ComponentModel;
using System.Collections.ObjectModel;
namespace RetroUIStart.ViewModels
{
    public class PinnedAppsViewModel : INotifyPropertyChanged
    {
        public PinnedAppsViewModel(RetroUIData retrouidata)
        {
            RetroUIData = retrouidata;
            this.Buttons = new ObservableCollection<PinnedButtonViewModel>();
        }
        public RetroUIData RetroUIData { get; set; }
        /// <summary>
        /// Assigning a new collection through this setter raises no change notification.
        /// </summary>
        public ObservableCollection<PinnedButtonViewModel> Buttons { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // The handler is copied to a local so that a subscriber leaving between the null check
            // and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) { handler(this, e); }
        }
        public void OnPropertyChanged(string p)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(p));
        }
    }
}
