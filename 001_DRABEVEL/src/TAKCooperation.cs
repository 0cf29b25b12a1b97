// Stand-in for the outside cooperation system (sign-in, comment check, measurement records): the link is off.
using System;

namespace DRABEVEL
{
    /// <summary>
    /// Stand-in for the link to the outside cooperation system (its sign-in, its check of comment
    /// text and its record of measurement data). That system cannot be had here, so the link is
    /// off: IsEnabled is false, sign-in is refused, and the other calls report that nothing was
    /// done.
    /// </summary>
    public static class TAKCooperation
    {
        /// <summary>
        /// Whether the program works together with the cooperation system; always false here.
        /// </summary>
        public static bool IsEnabled
        {
            get { return false; }
        }

        /// <summary>
        /// Starts the cooperation system; there is none to start.
        /// </summary>
        public static void ExecCooperationSystem()
        {
            LogOut.WriteLine("TAKCooperation: no cooperation system is available.", LogOut.LogLevel.Debug);
        }

        /// <summary>
        /// Signs in to the cooperation system; always refused.
        /// </summary>
        public static bool Login(string loginId, string password)
        {
            return false;
        }

        /// <summary>
        /// Asks the cooperation system to delete its record of a measurement; returns a negative
        /// value on failure, which is always the case here.
        /// </summary>
        public static int RequestDeleteKeisokuData(string patientCode, string resourcePath)
        {
            return -1;
        }

        /// <summary>
        /// Returns the message to show when the cooperation system refuses the comment text, or ""
        /// when it is accepted. Without the system there is nothing to refuse it.
        /// </summary>
        public static string CheckCommentData(string comment, bool showMessage)
        {
            return "";
        }
    }
}
