/*
 * Shows a message in two text blocks, scrolling it as a marquee when it is longer than 25
 * characters. Longer text is padded with ten full-width spaces on each side, and a 200 ms
 * DispatcherTimer moves a 25-character window one character per tick; the timer stops when the
 * window closes. Shorter text is shown whole and no timer is created.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace DRABEVEL
{
    /// <summary>
    /// Screen_Message.xaml の相互作用ロジック
    /// </summary>
    public partial class ScreenMessage : Window
    {
        private string fullMenssage;
        private string displayedMenssage;
        private int currentIndex = 0;
        private int currentIndexTop = 25;
        private DispatcherTimer dispatcherTimer;
        /// <summary>
        /// text must not be null, since its Length is read first.
        /// </summary>
        public ScreenMessage(string text)
        {
            fullMenssage = text;
            if (text.Length > 25)
            {
                fullMenssage = "　　　　　　　　　　" + fullMenssage + "　　　　　　　　　　";
                currentIndexTop = 25;
                dispatcherTimer = new DispatcherTimer();
                dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
                dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 200);
                dispatcherTimer.Start();
                this.Closed += (s, e) => dispatcherTimer.Stop();
                // The first frame is the first 25 characters of the unpadded text; ticks then read
                // from the padded string.
                displayedMenssage = text.Substring(0, 25);
            }
            else
            {
                currentIndexTop = text.Length;
                displayedMenssage = text.Substring(0, text.Length);
            }
            InitializeComponent();
            this.txtScreenMenssage.Text = displayedMenssage;
            this.txtScreenMenssageBack.Text = displayedMenssage;
        }

        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            // The window advances while its end stays inside the padded string, then wraps to the
            // start; e.g. 30 characters pad to 50, so start positions run 1 to 24 and then return
            // to 0.
            if (fullMenssage.Length > currentIndexTop + 1)
            {
                currentIndexTop++;
                currentIndex++;
            }
            else
            {
                currentIndexTop = 25;
                currentIndex = 0;
            }
            displayedMenssage = fullMenssage.Substring(currentIndex, 25);

            // Both blocks get the same text, each through its own dispatcher.
            txtScreenMenssage.Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                delegate()
                {
                    txtScreenMenssage.Text = displayedMenssage;
                }));
            txtScreenMenssageBack.Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                delegate()
                {
                    txtScreenMenssageBack.Text = displayedMenssage;
                    
                }));
        }


        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }
        
    }
}
