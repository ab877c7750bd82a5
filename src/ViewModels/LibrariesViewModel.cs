/*
 * Holds the shared RetroUIData and the library folder entries; the list is observable, so a bound
 * view follows each added or removed folder.
 */
using System.Collections.ObjectModel;
namespace RetroUIStart.ViewModels
{
    public class LibrariesViewModel
    {
        public LibrariesViewModel(RetroUIData retrouidata)
        {
            RetroUIData = retrouidata;
        }
        public RetroUIData RetroUIData { get; set; }
        public ObservableCollection<LibraryFolderViewModel> Folders { get; } = new ObservableCollection<LibraryFolderViewModel>();
    }
}
