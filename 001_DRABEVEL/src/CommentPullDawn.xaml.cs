/*
 * Shows the given comment text in a window that closes as soon as the text box gets a mouse-down.
 */
using System.Windows;
using System.Windows.Input;

namespace DRABEVEL
{
	public partial class CommentPullDawn : Window
    {
        public CommentPullDawn(string commentText)
        {
            InitializeComponent();
            MainWindow.ChargeDataBinding(this);
            txtBoxComment.Text = commentText;
        }

        private void txtBoxComment_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Close();
        }
    }
}
