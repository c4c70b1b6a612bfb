using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DALVANIX.Helper
{
    /// <summary>
    /// 视图模型基类
    /// </summary>
    public class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Tells bound views that the property has a new value.</summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
