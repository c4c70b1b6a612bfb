using System.ComponentModel;

namespace DALVANIX.Helper
{
    /// <summary>
    /// 视图模型基类
    /// </summary>
    public class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
