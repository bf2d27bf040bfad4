using System.ComponentModel;
using System.Windows;

namespace Editors.PropertyObjects
{
    /// <summary>
    /// One pen of a report trend: the tag it draws. ShowTagPicker tells whether its line in
    /// TrendReportConfig shows the tag picker (editing) or the tag's button.
    /// </summary>
    public class PropPenConfig : INotifyPropertyChanged
    {
        private string _tag;
        private Visibility _showTagPicker = Visibility.Collapsed;

        public PropPenConfig(string tag)
        {
            _tag = tag;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Tag
        {
            get { return _tag; }
            set
            {
                if (_tag == value)
                    return;
                _tag = value;
                SetChanged(nameof(Tag));
            }
        }

        public Visibility ShowTagPicker
        {
            get { return _showTagPicker; }
            set
            {
                if (_showTagPicker == value)
                    return;
                _showTagPicker = value;
                SetChanged(nameof(ShowTagPicker));
            }
        }

        private void SetChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
