/*
 * Keeps a single instance running, switches the interface language and forwards global key presses
 * to the recording controls. At startup the first process owns a named mutex and starts a
 * background thread that waits on a named auto-reset event, bringing the main window to the front
 * each time the event fires. A later process finds the mutex already taken, sets that event and
 * shuts itself down. Each language method sets the thread cultures before reloading the matching
 * resource dictionary. A keyboard hook's key-down handler presses the record button of whichever
 * of two record controls is visible, once every guard passes.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using DRABEVEL.Lib;

namespace DRABEVEL
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
        #region - Start multi -
        private const string UniqueEventName = "{AKIRA_GUID_MUTEX}";
        private const string UniqueMutexName = "{AKIRA_GUID_EVENT}";

        private EventWaitHandle eventWaitHandle = null;
        private Mutex mutex = null;
        #endregion

        #region - Scene Change -
        [DllImport("user32.dll", EntryPoint = "keybd_event")]
        private static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, int dwExtraInfo);
        #endregion

        #region - Language -
        /// <summary>
        /// The dictionary file is chosen from the current culture name, so the culture must be set
        /// before this is called. Any culture not listed falls back to the same file as en-US. The
        /// dictionary is appended rather than swapped, so repeated calls stack dictionaries and the
        /// one added last wins lookups.
        /// </summary>
        public static void LanguageCharger()
        {
            ResourceDictionary dict = new ResourceDictionary();

            switch (Thread.CurrentThread.CurrentCulture.ToString())
            {
                case "en-US":
                    dict.Source = new Uri("..\\Languages\\Dic.xaml", UriKind.Relative);
                    break;
                case "ja-JP":
                    dict.Source = new Uri("..\\Languages\\Dic.JA_JP.xaml", UriKind.Relative);
                    break;
                case "de-DE":
                    dict.Source = new Uri("..\\Languages\\Dic.de_DE.xaml", UriKind.Relative);
                    break;
                case "es-ES":
                    dict.Source = new Uri("..\\Languages\\Dic.es_ES.xaml", UriKind.Relative);
                    break;
                case "zh-CN":
                    dict.Source = new Uri("..\\Languages\\Dic.zh_CN.xaml", UriKind.Relative);
                    break;
                default:
                    dict.Source = new Uri("..\\Languages\\Dic.xaml", UriKind.Relative);
                    break;
            }

            Current.Resources.MergedDictionaries.Add(dict);
        }

        public static void LanguageEnglish()
        {
            CultureInfo culture = new CultureInfo("en-US");

            // Both cultures are set before LanguageCharger runs because it reads CurrentCulture;
            // reversing the order would load the previous language.
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = culture;
            LanguageCharger();
            System.Windows.Input.InputLanguageManager.Current.CurrentInputLanguage = new CultureInfo("en-US");
        }

        public static void LanguageJapanese()
        {
            CultureInfo culture = new CultureInfo("ja-JP");

            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = culture;
            LanguageCharger();
            InputLanguageManager.Current.CurrentInputLanguage = new CultureInfo("ja-JP");
        }

        public static void LanguageSpanish()
        {
            CultureInfo culture = new CultureInfo("es-ES");

            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = culture;
            LanguageCharger();
            InputLanguageManager.Current.CurrentInputLanguage = new CultureInfo("es-ES");
        }

        public static void LanguageGerman()
        {
            CultureInfo culture = new CultureInfo("de-DE");

            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = culture;
            LanguageCharger();
            InputLanguageManager.Current.CurrentInputLanguage = new CultureInfo("de-DE");
        }

        public static void LanguageChinese()
        {
            CultureInfo culture = new CultureInfo("zh-CN");

            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = culture;
            LanguageCharger();
            InputLanguageManager.Current.CurrentInputLanguage = new CultureInfo("zh-CN");
        }
        #endregion

        private KeyboardHook KListener = new KeyboardHook();

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            //多重起動確認
            bool mutexResult;

            // mutexResult is true only when this call created the named mutex, which marks the
            // first running instance.
            mutex = new System.Threading.Mutex(true, UniqueMutexName, out mutexResult);
            // Every process opens the same named event; auto-reset means each Set releases one
            // wait and then clears.
            eventWaitHandle = new EventWaitHandle(false, EventResetMode.AutoReset, UniqueEventName);

            KListener.KeyDown += new KeyboardHook.HookEventHandler(KListener_KeyDown);

            GC.KeepAlive(mutex);

            if (mutexResult)
            {
                // WaitOne blocks until another launch sets the event, so the loop body runs once
                // per later launch.
                Thread thread = new Thread(new ThreadStart(() =>
                {
                    while (eventWaitHandle.WaitOne())
                    {
                        // The window is reached through the dispatcher because this loop runs off
                        // the UI thread.
                        Current.Dispatcher.BeginInvoke((Action)(() => ((MainWindow)Application.Current.MainWindow).BringToForeground()));
                    }
                }));

                // Marked as background so the waiting thread does not keep the process alive after
                // the UI closes.
                thread.IsBackground = true;
                thread.Start();
            }
            else
            {
                // Signals the first instance before this one exits.
                eventWaitHandle.Set();
                Shutdown();
            }
        }

        /// <summary>
        /// Returns early while recording with stop disabled, while the workspace is missing or not
        /// loaded, when neither record control is visible, or when either control is disabled.
        /// </summary>
        private void KListener_KeyDown(object sender, HookEventArgs e)
        {
            if (WorkSpace_RecordControl_3.StopDisable && WorkSpace.workSpace_RecordControl2.Flag_record)
                return;

            if (WorkSpace.myWorkSpace == null || !WorkSpace.myWorkSpace.IsLoaded)
                return;

            if (WorkSpace.workSpace_RecordControl1 == null || WorkSpace.workSpace_RecordControl2 == null)
                return;

            if (WorkSpace.workSpace_RecordControl1.Visibility != Visibility.Visible && WorkSpace.workSpace_RecordControl2.Visibility != Visibility.Visible)
                return;

            if (!WorkSpace.workSpace_RecordControl1.IsEnabled || !WorkSpace.workSpace_RecordControl2.IsEnabled)
                return;

            // Keys typed into a TextBox or TextBlock are ignored, unless the focused element is
            // the main window itself.
            if (Keyboard.FocusedElement != null && Keyboard.FocusedElement != DRABEVEL.MainWindow.myMainWindows)
                if (Keyboard.FocusedElement.GetType() == typeof(System.Windows.Controls.TextBlock) || Keyboard.FocusedElement.GetType() == typeof(System.Windows.Controls.TextBox))
                    return;

            // When both controls are visible, the first one takes the press.
            if (WorkSpace.workSpace_RecordControl1 != null && WorkSpace.workSpace_RecordControl1.Visibility == Visibility.Visible)
                WorkSpace.workSpace_RecordControl1.btRecPress();
            else if (WorkSpace.workSpace_RecordControl2 != null && WorkSpace.workSpace_RecordControl2.Visibility == Visibility.Visible)
                WorkSpace.workSpace_RecordControl2.btRecPress();
        }
    }
}
