/*
 * Holds the shared RetroUIData and the drive entries; the list is observable, so a bound view
 * follows each added or removed drive.
 */
using System.Collections.ObjectModel;
namespace RetroUIStart.ViewModels
{
    public class ComputerViewModel
    {
        public ComputerViewModel(RetroUIData retrouidata)
        {
            RetroUIData = retrouidata;
        }
        public RetroUIData RetroUIData { get; set; }
        public ObservableCollection<ComputerDrivesViewModel> Drives { get; } = new ObservableCollection<ComputerDrivesViewModel>();
    }
}
