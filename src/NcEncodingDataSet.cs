using System.ComponentModel;
using System.Runtime.CompilerServices;
using GALVOTIX.App.Wpf.Encoding.Annotations;

namespace GALVOTIX.App.Wpf.Encoding
{
    /// <summary>
    /// One queued file: its source and target, the status of its run, the row color (0 done,
    /// 1 failed) and the link to the target's folder. The grid follows the changes of a run.
    /// </summary>
    public class NcEncodingDataSet : INotifyPropertyChanged
    {
        private string _ncTargetFile;
        private string _status;
        private int _color;
        private string _link;

        public string NcSourceFile { get; set; }

        public string NcTargetFile
        {
            get => _ncTargetFile;
            set
            {
                _ncTargetFile = value;
                OnPropertyChanged();
            }
        }

        public string Status
        {
            get => _status;
            set
            {
                _status = value;
                OnPropertyChanged();
            }
        }

        public int Color
        {
            get => _color;
            set
            {
                _color = value;
                OnPropertyChanged();
            }
        }

        public string Link
        {
            get => _link;
            set
            {
                _link = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
