/*
 * Gives the gait-only ADL window the same evaluation writers: INFO, FIM and WHODAS tables go to
 * ADL_EvaluationPages through the window's dispatcher. Failures are logged at Normal level and
 * swallowed, and UpgradeDataVersion passes on the helper's result.
 */
using System;
using System.Collections;

namespace DRABEVEL.CourseResult
{
    public partial class CourseResult_ADL運動機能計測_OnlyGait : CourseResult_Base
    {
        private void WriteEvaluationINFO(Hashtable hashtable)
        {
            // Invoke blocks until the page is written, so its exceptions land in this catch.
            try { Dispatcher.Invoke(() => ADL_EvaluationPages.WriteINFO(this, hashtable)); }
            catch (Exception err) { LogOut.Write(err, LogOut.LogLevel.Normal); }
        }

        private void WriteEvaluationFIM(Hashtable hashtable)
        {
            try { Dispatcher.Invoke(() => ADL_EvaluationPages.WriteFIM(this, hashtable)); }
            catch (Exception err) { LogOut.Write(err, LogOut.LogLevel.Normal); }
        }

        private void WriteEvaluationWHODAS(Hashtable hashtable)
        {
            try { Dispatcher.Invoke(() => ADL_EvaluationPages.WriteWHODAS(this, hashtable)); }
            catch (Exception err) { LogOut.Write(err, LogOut.LogLevel.Normal); }
        }

        /// <summary>
        /// 旧バージョンのコースで記録したデータを、インストールされているコースのバージョンで開けるようにする。
        /// </summary>
        private bool UpgradeDataVersion()
        {
            return CourseResultHelper.UpgradeRecordedCourseVersion();
        }
    }
}
