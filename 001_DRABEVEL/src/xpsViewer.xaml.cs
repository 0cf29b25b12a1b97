/*
 * Shows an XPS file, opened read-only, in a viewer window at 60% zoom, and keeps the document open
 * until the window closes.
 */
using System.IO;
using System.Windows;
using System.Windows.Xps.Packaging;


namespace DRABEVEL
{
    /// <summary>
    /// xpsViewer.xaml の相互作用ロジック
    /// </summary>
    public partial class xpsViewer : Window
    {
        XpsDocument doc;

        public xpsViewer(string fileName)
        {
            InitializeComponent();

            doc = new XpsDocument(fileName, FileAccess.Read);
            this.viewer.Document = doc.GetFixedDocumentSequence();
            this.viewer.Zoom = 60;
        }

        private void Window_Closed(object sender, System.EventArgs e)
        {
            // Releases the file opened in the constructor.
            doc.Close();
        }
    }
}
