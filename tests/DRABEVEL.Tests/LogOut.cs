// Stand-in for DRABEVEL's LogOut (src/LogOut.cs), whose error box needs WPF: the linked files
// only log through it, and the tests drop what they log.
namespace DRABEVEL
{
    public static class LogOut
    {
        public enum LogLevel { Normal = 0, Debug = 1 }

        public static void WriteLine(string text, LogLevel logLevel = LogLevel.Normal) { }
    }
}
