/*
 * Bindable model for one image entry, holding its path, image source, pixel size, byte-length text
 * and title. Its setters raise PropertyChanged through SetChanged. Text and Details are not
 * stored; they are built on each read from the other fields.
 */
using System.ComponentModel;
using System.Windows.Media;
namespace ImagesEditor
{
    public class ImagesItem : INotifyPropertyChanged
    {
        private string m_path;
        private ImageSource m_picture;
        private string length = "";
        private string m_title = "";
        private int m_Height;
        private int m_Width;
        public ImagesItem()
        {
        }
        public string Path
        {
            get { return m_path; }
            set
            {
                m_path = value;
                SetChanged("Path");
            }
        }
        public ImageSource SourceImage
        {
            get
            {
                return m_picture;
            }
            set
            {
                m_picture = value;
                SetChanged("SourceImage");
            }
        }
        public string Text
        {
            get
            {
                // Combines size and length. For example, Height 480, Width 640 and length 2048
                // give 480 x 640 on one line and 2048B on the next.
                return Height.ToString() + " x " + Width.ToString() + "\n" + Length;
            }
        }
        public string Length
        {
            get
            {
                // The B suffix is added on read, so an unset length shows as just B.
                return length + "B";
            }
            set
            {
                length = value;
                // Notifies Text rather than Length, because Text is the value built from it.
                SetChanged("Text");
            }
        }
        public string Title
        {
            get { return m_title; }
            set
            {
                m_title = value;
                SetChanged("Text");
            }
        }
        public string Details
        {
            get
            {
                // Puts the title line above the Text lines. For example: Cat, then 480 x 640, then
                // 2048B.
                return m_title + "\n" + Text;
            }
        }
        public int Height
        {
            get { return m_Height; }
            set
            {
                m_Height = value;
                SetChanged("Height");
            }
        }
        public int Width
        {
            get { return m_Width; }
            set
            {
                m_Width = value;
                SetChanged("Width");
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected void SetChanged(string p)
        {
            // With no subscribers the event is null, so nothing is raised.
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(p));
            }
        }
    }
}
