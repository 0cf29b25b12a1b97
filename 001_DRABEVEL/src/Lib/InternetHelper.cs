/*
 * Holds network helpers: a reachability check, an API client built from app settings, an
 * event-name lookup, and a storage upload followed by a polled check. ShosabiS3_UploadV3 puts each
 * file of a folder into the bucket, then polls the API once a second. It stops when the state
 * leaves Unsent and Processing, or when a two-minute dispatcher timer sets the shared isTimeOut
 * flag. A failed check throws, and a passed one is followed by SaveData.
 */
using Amazon.S3;
using Amazon.S3.Model;
using ShosabiApiLibrary;
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace DRABEVEL.Lib {
    class InternetHelper {
        /// <summary>
        /// True only when the fixed address can be opened for reading; any exception, such as no
        /// network, gives false.
        /// </summary>
        public static bool CheckForInternetConnection() {
            try {
                using(var client = new WebClient()) {
                    using(var stream = client.OpenRead("http://clients3.google.com/generate_204")) {
                        return true;
                    }
                }

            } catch {
                return false;
            }
        }

        /// <summary>
        /// APIマネージャーオブジェクトを返す。
        /// </summary>
        /// <returns></returns>
        public static ApiManager GetApiManager() {
            // A new manager is built on every call from five app settings, so changes to the
            // settings take effect on the next call.
            ApiManager apiManager = new ApiManager(System.Configuration.ConfigurationManager.AppSettings.Get("API_Url")
                                                  , System.Configuration.ConfigurationManager.AppSettings.Get("API_ClientId")
                                                  , System.Configuration.ConfigurationManager.AppSettings.Get("API_ClientSecret")
                                                  , System.Configuration.ConfigurationManager.AppSettings.Get("API_UserName")
                                                  , System.Configuration.ConfigurationManager.AppSettings.Get("API_UserPassword"));
            return apiManager;
        }


        #region 施策4.0(ShosabiS3)

        /// <summary>
        /// Read once when the class is first used; later changes to the configuration are not seen.
        /// </summary>
        public static string ShosabiS3_AccessKey = System.Configuration.ConfigurationManager.AppSettings.Get("AWSAccessKey");
        public static string ShosabiS3_SecretKey = System.Configuration.ConfigurationManager.AppSettings.Get("AWSSecretKey");
        public static string ShosabiS3_BucketName = System.Configuration.ConfigurationManager.AppSettings.Get("Bucket");

        /// <summary>
        /// 施策側が払い出しをしたイベント識別IDと値の妥当性を確認してイベント名を返します。
        /// </summary>
        /// <param name="id"></param>
        /// <param name="catchEexception">例外をダイアログ表示して握りつぶす場合はtrue、呼び出し元へ再送出する場合はfalse</param>
        /// <returns></returns>
        public static string ShosabiS3_GetEventName(string id, bool catchEexception = true) {
            // Returns the event name only when the API reports no error string and a Result other
            // than "NG".
            string IsRetrunEventTitleName = null;

            try {
                ResponseGetEventName responseObject = GetApiManager().GetEventName(id);

                if(!string.IsNullOrEmpty(responseObject.ErrorResponsString)) {
                    // An API error is shown in a dialog and gives null, whatever catchEexception
                    // says.
                    new AlertDialog("ERROR", responseObject.ErrorResponsString, AlertDialog.typeButton.OK, ShowAlert: true).ShowDialog();
                    return null;
                }

                string preStatus = responseObject.Result + Environment.NewLine + responseObject.TrainingName + Environment.NewLine + responseObject.EventName;

                if(responseObject.Result == "NG") {
                    return null;
                }

                //処理開始
                IsRetrunEventTitleName = responseObject.EventName;

            } catch(Exception ex) {
                // The exception is always logged; catchEexception only decides between a dialog
                // with null and a rethrow.
                if(catchEexception) {
                    new AlertDialog("GET EVENT NAME - ERROR", "例外がありました。イベント識別IDの検証に失敗しました。"+Environment.NewLine + ex.Message, AlertDialog.typeButton.OK, ShowAlert: true).ShowDialog();

                    LogOut.WriteLine(ex.Message + System.Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Normal);

                    return null;
                } else {
                    LogOut.WriteLine(ex.Message + System.Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Normal);
                    throw;
                }
            }

            return IsRetrunEventTitleName;
        }

        public static void ShosabiS3_Upload(Page visualPage) {
        }

        public static void ShosabiS3_UploadV2(Page visualPage) {
        }


        private static DispatcherTimer dispatcherTimer;
        /// <summary>
        /// タイムアウトフラグ
        /// </summary>
        static bool isTimeOut = false;

        /// <summary>
        /// Only marks the timeout; the polling loop in ShosabiS3_UploadV3 sees it on its next
        /// check.
        /// </summary>
        private static void dispatcherTimer_Tick(object sender, EventArgs e) {
            isTimeOut = true;
        }


        #region V2試作措置
        

        public class ShosabiFileUploadCheckErrorException : System.Exception
        {
            public ShosabiFileUploadCheckErrorException(string message) :
            base(message)
            {
            }
        }


        /// <summary>
        /// Puts the folder's files into the bucket as {identificationId}/{path in the folder}, waits for the
        /// evidence check and registers the data when it passed. CheckError, NG or no answer within two minutes
        /// throws ShosabiFileUploadCheckErrorException with what the check said.
        /// </summary>
        public static void ShosabiS3_UploadV3(string targetDirPath, string identificationId) {
            // The storage address (S3ServiceURL) is taken path-style: {address}/{bucket}/{key}.
            var config = new AmazonS3Config { ServiceURL = System.Configuration.ConfigurationManager.AppSettings.Get("S3ServiceURL"), ForcePathStyle = true };
            using(var client = new AmazonS3Client(ShosabiS3_AccessKey, ShosabiS3_SecretKey, config)) {
                foreach(var file in Directory.GetFiles(targetDirPath, "*", SearchOption.AllDirectories)) {
                    // The key is the path under the folder with forward slashes: folder C:\d and
                    // file C:\d\sub\a.csv give id/sub/a.csv, which assumes the folder path has no
                    // trailing separator.
                    client.PutObject(new PutObjectRequest { BucketName = ShosabiS3_BucketName, Key = identificationId + "/" + file.Substring(targetDirPath.Length + 1).Replace('\\', '/'), FilePath = file });
                }
            }

            // The timer ticks on the UI thread, which keeps running while this upload waits on its own thread.
            isTimeOut = false;
            // This constructor starts the timer at once, so the two minutes count from here.
            var timer = new DispatcherTimer(new TimeSpan(0, 2, 0), DispatcherPriority.Normal, dispatcherTimer_Tick, Application.Current.Dispatcher);
            var apiManager = GetApiManager();
            ResponseGetStates states;
            try {
                states = apiManager.GetStates(identificationId);
                // Keeps polling while the data is Unsent or Processing and the timer has not
                // fired, one request per second.
                while((states.DataStatus == DataStatus.Unsent || states.DataStatus == DataStatus.Processing) && !isTimeOut) {
                    Thread.Sleep(1000);
                    states = apiManager.GetStates(identificationId);
                }
            } finally {
                // Stopped even when GetStates throws, so a late tick cannot mark a later upload as
                // timed out.
                timer.Stop();
            }

            // Any final state other than CheckOk fails, including a timeout; the message begins
            // with TIMEOUT in that case.
            if(states.Result == "NG" || states.DataStatus != DataStatus.CheckOk) {
                throw new ShosabiFileUploadCheckErrorException((isTimeOut ? "TIMEOUT " : "") + states.Result + " " + states.DataStatus + " " + states.ErrorDescription?.TrimEnd());
            }
            apiManager.SaveData(identificationId);
        }

        #endregion
        #endregion
    }
}
