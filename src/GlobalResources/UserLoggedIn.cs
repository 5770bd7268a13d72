using System.ComponentModel;

namespace TelveLix.GlobalResources
{
    /// <summary>
    /// The signed-in state shared through App._user; pages bind to IsUserLoggedIn.
    /// </summary>
    public class UserLoggedIn : INotifyPropertyChanged
    {
        bool isUserLoggedIn;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsUserLoggedIn
        {
            get { return isUserLoggedIn; }
            set
            {
                isUserLoggedIn = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsUserLoggedIn)));
            }
        }
    }
}
