/*
 * Lets the user edit a comment in a dialog. If the comment opens with a bracketed tag, the tag
 * stays fixed at the front and any other square brackets are removed. The constructor finds the
 * tag and the TextChanged handler repairs each edit. Save raises sendUpdateComment and then
 * closes.
 */
using System;
using System.Linq;
using System.Windows;

namespace DRABEVEL
{
	public partial class CommentLive : Window
    {
        private bool lockDefaultComment = false;
        private string defaultComment = "";
        /// <summary>
        /// Static, so all instances share it: each constructor sets it true and each close sets it
        /// false.
        /// </summary>
        private static bool isOpen;
        public static bool IsOpen
        {
            get { return isOpen; }
        }
        public CommentLive(string comment)
        {
            InitializeComponent();
            MainWindow.ChargeDataBinding(this);
            // The tag runs up to the first ']', so "[AB] note" gives "[AB]". Without a leading '['
            // and a later ']', nothing is locked.
            if (comment != "")
                if (comment.First() == '[')
                    if (comment.IndexOf(']') != -1)
                    {
                        defaultComment = comment.Substring(0, comment.IndexOf(']') + 1);
                        lockDefaultComment = true;
                    }
            txtBoxComment.Text = comment;
            isOpen = true;
        }

        public event UpdateComment sendUpdateComment;
        public delegate void UpdateComment(string newComment);

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            // Only Save hands the text to subscribers; btnClose_Click closes without raising the
            // event.
            sendUpdateComment(txtBoxComment.Text);
            Close();
        }
        private void txtBoxComment_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            if (lockDefaultComment)
            {
                string updateComment = txtBoxComment.Text;
                // Text shorter than the tag means part of the tag was deleted, so only the tag is
                // kept. This check also keeps the Substring below in range.
                if (txtBoxComment.Text.Length < defaultComment.Length)
                    updateComment = defaultComment;
                else if (txtBoxComment.Text.Substring(0, defaultComment.Length) != defaultComment)
                {
                    // With tag "[AB]", the text "[B] x" has its last ']' at index 2, so " x" is
                    // kept and the result is "[AB] x".
                    int index = txtBoxComment.Text.LastIndexOf(']');
                    if (index != -1)
                    {
                        updateComment = txtBoxComment.Text.Remove(0, index + 1);
                        updateComment = defaultComment + updateComment;
                    }
                    else
                    {
                        // With no ']' but a '[', the first tag-length-minus-one characters are
                        // dropped: "[AB x" becomes " x", and then "[AB] x".
                        index = txtBoxComment.Text.IndexOf('[');
                        if (index != -1)
                        {
                            updateComment = txtBoxComment.Text.Remove(0, defaultComment.Length - 1);
                            updateComment = defaultComment + updateComment;
                        }
                        else updateComment = defaultComment + txtBoxComment.Text;
                    }
                }
                // The handler is detached while it writes Text so that its own assignment does not
                // run it again.
                txtBoxComment.TextChanged -= txtBoxComment_TextChanged;
                txtBoxComment.Text = defaultComment + updateComment.Substring(defaultComment.Length).Replace("[", "").Replace("]", "");
                txtBoxComment.TextChanged += txtBoxComment_TextChanged;
            }
            else
            {
                txtBoxComment.TextChanged -= txtBoxComment_TextChanged;
                txtBoxComment.Text = txtBoxComment.Text.Replace("[", "");
                txtBoxComment.Text = txtBoxComment.Text.Replace("]", "");
                txtBoxComment.TextChanged += txtBoxComment_TextChanged;
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            CommentLive.isOpen = false;
            if (this.Owner != null)
                this.Owner.Activate();
        }
    }
}
