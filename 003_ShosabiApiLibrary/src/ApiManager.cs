/*
 * Wraps an HTTP API that uses an OAuth-style password grant. Each public call fetches a bearer
 * token if none is held, sends a GET or POST built by CreateGetRequest or CreatePostRequest, and
 * maps the Shift_JIS JSON reply onto a response object. GetRespons is the single send point; on a
 * 403 it refreshes the token through GetAccessToken(true) and retries once. Credentials and tokens
 * live in instance fields shared by every call, so one instance holds one session. The constructor
 * also installs the static ServicePointManager certificate callback, which then applies to every
 * request in the application domain.
 */
using System;
using System.Net;
using System.IO;
using System.Text;
using Codeplex;
using Codeplex.Data;
using System.Collections.Generic;

namespace ShosabiApiLibrary
{
    /// <summary>
    /// Each instance keeps its own credentials and tokens in fields, and its methods update them
    /// without any locking.
    /// </summary>
    public class ApiManager
    {
        /// <param name="url">証拠能力API URL</param>
        /// <param name="clientId">証拠能力APIクライアントID</param>
        /// <param name="clientSecret">証拠能力APIクライアントシークレット</param>
        /// <param name="userName">証拠能力統合ポータルユーザ名</param>
        /// <param name="password">証拠能力統合ポータルパスワード</param>
        /// <param name="timeOut">タイムアウト時間（ミリ秒指定）</param>
        public ApiManager(string url,string clientId,string clientSecret,string userName,string password,int? timeOut = null)
        {
            //Validate証明書
            ServicePointManager.ServerCertificateValidationCallback = OnRemoteCertificateValidationCallback;

            // Credentials are only stored here; no token is requested until the first public call.
            Url = url;
            ClientId = clientId;
            ClientSecret = clientSecret;
            UserName = userName;
            Password = password;

            TimeOut = timeOut;
        }

        /// <summary>
        /// Null means every request gets DefaultTimeOut; the value is copied onto
        /// HttpWebRequest.Timeout, which is in milliseconds.
        /// </summary>
        private int? TimeOut;
        private const int DefaultTimeOut = 1000000;

        /// <summary>
        /// アクセスとークン
        /// </summary>
        private string AccessToken = string.Empty;
        /// <summary>
        /// Overwritten, together with AccessToken and ExpiresIn, on every GetAccessToken call, and
        /// sent back as refresh_token when a 403 triggers a refresh.
        /// </summary>
        private string RefreshToken = string.Empty;
        /// <summary>
        /// 証拠能力APIのURL
        /// </summary>
        private string Url = string.Empty;
        /// <summary>
        /// 証拠能力クライアントID
        /// </summary>
        private string ClientId = string.Empty;
        /// <summary>
        /// These three, like ClientId, are posted on every token request, refreshes included.
        /// </summary>
        private string ClientSecret = string.Empty;
        private string UserName = string.Empty;
        private string Password = string.Empty;

        /// <summary>
        /// Filled by Convert.ToString from the expires_in value of the token reply.
        /// </summary>
        private string ExpiresIn = string.Empty;


        /// <summary>
        /// 証明書Validチェック
        /// </summary>
        private bool OnRemoteCertificateValidationCallback(
        Object sender,
        System.Security.Cryptography.X509Certificates.X509Certificate certificate,
        System.Security.Cryptography.X509Certificates.X509Chain chain,
        System.Net.Security.SslPolicyErrors sslPolicyErrors
    )
        {
            //ここで証明書の有効性を検証する
            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
        }


        /// <summary>
        /// アクセスとークン取得
        /// </summary>
        /// <param name="getRefreshToken">リフレッシュ経由で認証するかどうか</param>
#pragma warning disable IDE1006 // スタイル規則の違反
        private ResponseGetAccessToken GetAccessToken(bool getRefreshToken = false)
#pragma warning restore IDE1006 // スタイル規則の違反
        {
            string postData = string.Empty;
            var returnValue = new ResponseGetAccessToken();

            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters["client_id"] = ClientId;

            parameters["grant_type"] = "password";

            parameters["client_secret"] = ClientSecret;
            parameters["username"] = UserName;
            parameters["password"] = Password;
            // On a refresh the refresh_token field is added to the same password-grant fields
            // rather than replacing them.
            if (getRefreshToken)
            {
                parameters["refresh_token"] = RefreshToken;
            }
            // Builds key=value& pairs with escaped values, and null becomes empty; for example, a
            // value of "a b" gives client_id=a%20b&, and the body keeps a trailing &.
            foreach (var key in parameters.Keys)
            {
                postData += string.Format("{0}={1}&", key, Uri.EscapeDataString(parameters[key] ?? string.Empty));
            }
            // ASCII is enough because the keys are fixed ASCII and EscapeDataString leaves only
            // unreserved characters and percent escapes.
            byte[] postBytes = Encoding.ASCII.GetBytes(postData);

            HttpWebRequest req = CreatePostRequest(Url + "/oauth/token");
            req.ContentType = "application/x-www-form-urlencoded";
            // ContentLength must equal the number of bytes written to the request stream below.
            req.ContentLength = postBytes.Length;

            // POSTデータの書き込み
            using (Stream reqStream = req.GetRequestStream())
            {
                reqStream.Write(postBytes, 0, postBytes.Length);
            }

            string errorResponseString = string.Empty;
            // No refresh flag here, so a failing token request is rethrown instead of recursing
            // back into GetAccessToken.
            var res = GetRespons(req, ref errorResponseString);
            returnValue.ErrorResponsString = errorResponseString;
            dynamic jsonData = DynamicJson.Parse(res);

            // The token fields are assigned from the reply before error and message are checked;
            // ErrorName and Message are set only when those keys exist.
            AccessToken = jsonData.access_token;
            ExpiresIn = Convert.ToString(jsonData.expires_in);
            RefreshToken = jsonData.refresh_token;

            if (jsonData.IsDefined("error"))
            {
                returnValue.ErrorName = jsonData.error;
            }

            if (jsonData.IsDefined("message"))
            {
                returnValue.Message = jsonData.message;
            }
            return returnValue;
        }

        /// <summary>
        /// 証拠能力EventStringIdに対する、証拠Idと、コラボレーター名称を取得します。
        /// </summary>
        /// <param name="eventStringId">イベント文字列ID</param>
#pragma warning disable IDE1006 // スタイル規則の違反
        public ResponseGetEventName GetEventName(string eventStringId)
#pragma warning restore IDE1006 // スタイル規則の違反
        {
            var returnValue = new ResponseGetEventName();
            // A token is fetched only when none is held yet; an expired token is instead caught as
            // a 403 inside GetRespons. The fetch result is kept on the response so callers can see
            // its error details.
            if (string.IsNullOrEmpty(AccessToken))
            {
                returnValue.responseGetAccessToken = GetAccessToken();
            }

            string postData = "?_format=json";

            // The id is concatenated into the path as-is; for example, abc gives
            // {Url}/api/v1/check/abc/event?_format=json.
            HttpWebRequest postReq = CreateGetRequest(Url + "/api/v1/check/" + eventStringId + "/event" + postData);

            postReq.Headers.Add("Authorization", "Bearer " + AccessToken);

            string errorResponseString = string.Empty;
            // true lets GetRespons refresh the token and retry once on a 403.
            string res = GetRespons(postReq, ref errorResponseString, true);
            returnValue.ErrorResponsString = errorResponseString;
            dynamic jsonData = DynamicJson.Parse(res);

            returnValue.Result = jsonData.result;
            returnValue.TrainingName = jsonData.training_name;
            returnValue.EventName = jsonData.event_name;

            return returnValue;
        }


        /// <param name="identificationId">証拠能力アップロードで取得した証拠Id</param>
        /// <returns>成否判定API呼出結果</returns>
#pragma warning disable IDE1006 // スタイル規則の違反
        public ResponseGetStates GetStates(string identificationId)
#pragma warning restore IDE1006 // スタイル規則の違反
        {
            var returnValue = new ResponseGetStates();
            if (string.IsNullOrEmpty(AccessToken))
            {
                returnValue.ResponseGetAccessToken = GetAccessToken();
            }

            string postData = "?_format=json";

            HttpWebRequest postReq = CreateGetRequest(Url + "/api/v1/check/" + identificationId + "/status" + postData);

            postReq.Headers.Add("Authorization", "Bearer " + AccessToken);

            string errorResponseString = string.Empty;
            var res = GetRespons(postReq, ref errorResponseString, true);
            returnValue.ErrorResponsString = errorResponseString;
            dynamic jsonData = DynamicJson.Parse(res);

            returnValue.Result = jsonData.result;
            returnValue.IdentificationId = jsonData.identification_id;

            // error_description is read as an array, and each entry is appended followed by
            // Environment.NewLine, so ["x","y"] yields x, newline, y, newline.
            foreach (var error_desc in (object[])jsonData.error_description)
            {
                returnValue.ErrorDescription += error_desc + Environment.NewLine;
            }

            int dataStatus = 0;
            // TryParse leaves 0 when data_status does not parse, which maps to Unsent; for
            // example, "3" gives Registered, while values above 4 match no case and leave
            // DataStatus as the response object already had it.
            Int32.TryParse(jsonData.data_status, out dataStatus);
            switch (dataStatus)
            {
                case 0:
                    returnValue.DataStatus = DataStatus.Unsent;
                    break;
                case 1:
                    returnValue.DataStatus = DataStatus.CheckError;
                    break;
                case 2:
                    returnValue.DataStatus = DataStatus.CheckOk;
                    break;
                case 3:
                    returnValue.DataStatus = DataStatus.Registered;
                    break;
                case 4:
                    returnValue.DataStatus = DataStatus.Processing;
                    break;
            }

            // Each check_results element is turned back into JSON text and parsed again so its
            // fields can be read dynamically, then added in reply order.
            foreach (var checkResult in (object[])jsonData.check_results)
            {
                dynamic checkResultsItem = DynamicJson.Parse(checkResult.ToString());
                var statesItem = new StatesItem();
                statesItem.ShosabiId = checkResultsItem.shosabi_id;
                statesItem.MeasurementTime = checkResultsItem.measurement_time;
                statesItem.Description = checkResultsItem.description;
                statesItem.TargetPath = checkResultsItem.target_path;
                statesItem.JsonPath = checkResultsItem.json_path;

                returnValue.CheckResults.Add(statesItem);
            }

            return returnValue;
        }


        /// <param name="identificationId">画像認証API呼出で取得した証拠Id</param>
        /// <returns>解析結果取得API呼出結果</returns>
#pragma warning disable IDE1006 // スタイル規則の違反
        public ResponseSaveData SaveData(string identificationId)
#pragma warning restore IDE1006 // スタイル規則の違反
        {
            var returnValue = new ResponseSaveData();

            if (string.IsNullOrEmpty(AccessToken))
            {
                returnValue.ResponseGetAccessToken = GetAccessToken();
            }

            // POST with no body: ContentType is set, but nothing is written to the request stream.
            HttpWebRequest postReq = CreatePostRequest(Url + "/api/v1/check/" + identificationId + "/data" + "?_format=json");

            postReq.ContentType = "application/json";
            postReq.Headers.Add("Authorization", "Bearer " + AccessToken);

            string errorResponseString = string.Empty;
            var res = GetRespons(postReq, ref errorResponseString, true);
            returnValue.ErrorResponsString = errorResponseString;
            dynamic jsonData = DynamicJson.Parse(res);

            returnValue.Result = jsonData.result;
            returnValue.IdentificationId = jsonData.identification_id;

            // Same parsing as in GetStates: error lines are joined with newlines and data_status
            // is mapped through the same switch.
            foreach (var error_desc in (object[])jsonData.error_description)
            {
                returnValue.ErrorDescription += error_desc + Environment.NewLine;
            }

            int dataStatus = 0;
            Int32.TryParse(jsonData.data_status, out dataStatus);
            switch (dataStatus)
            {
                case 0:
                    returnValue.DataStatus = DataStatus.Unsent;
                    break;
                case 1:
                    returnValue.DataStatus = DataStatus.CheckError;
                    break;
                case 2:
                    returnValue.DataStatus = DataStatus.CheckOk;
                    break;
                case 3:
                    returnValue.DataStatus = DataStatus.Registered;
                    break;
                case 4:
                    returnValue.DataStatus = DataStatus.Processing;
                    break;
            }

            return returnValue;
        }

        /// <summary>
        /// HttpWebRequestの生成をする。
        /// </summary>
        /// <param name="url">リクエストを送信する先</param>
        private HttpWebRequest CreatePostRequest(string url)
        {
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            // Both request builders apply the same timeout rule, so the retry in GetRespons keeps
            // the original timeout.
            req.Timeout = TimeOut.HasValue ? TimeOut.Value : DefaultTimeOut;

            req.Method = "POST";

            return req;
        }
        /// <summary>
        /// HttpWebRequestの生成をする
        /// </summary>
        /// <param name="url">リクエストを送信する先</param>
        private HttpWebRequest CreateGetRequest(string url)
        {
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);

            req.Timeout = TimeOut.HasValue ? TimeOut.Value : DefaultTimeOut;

            req.Method = "GET";

            return req;
        }

        /// <summary>
        /// Decodes the body as Shift_JIS; a null response, as from a WebException without one,
        /// yields an empty string.
        /// </summary>
        private string ReadRespons(WebResponse res)
        {
            string result = "";
            if (res != null)
            {
                using (Stream responseStream = res.GetResponseStream())
                using (var reader = new StreamReader(responseStream, Encoding.GetEncoding("Shift_JIS")))
                {
                    result = reader.ReadToEnd();
                }
            }
            return result;
        }

        private string GetRespons(HttpWebRequest request, ref string errorResposeString, bool doRefreshTokenProc = false)
        {
            try
            {
                WebResponse res = request.GetResponse();
                // A success clears any error text, including text left by a failed first attempt
                // before a retry.
                errorResposeString = string.Empty;
                //結果取得
                return ReadRespons(res);
            }
            catch (WebException we)
            {
                HttpWebResponse httpRes = (HttpWebResponse)we.Response;
                // The error body is handed back through the ref parameter before deciding whether
                // to retry or rethrow.
                errorResposeString = ReadRespons(we.Response);

                // Status is tested first, so httpRes is only dereferenced when the exception is a
                // protocol error that carries a response.
                if (
                    we.Status == WebExceptionStatus.ProtocolError && httpRes.StatusCode == HttpStatusCode.Forbidden
                    && doRefreshTokenProc)
                {
                    //トークンの期限切れ。リフレッシュトークン経由での認証
                    GetAccessToken(true);

                    // The retry is built with the same method (GET, or POST with no body) to the same URL, and it carries the
                    // Authorization header with the token that GetAccessToken(true) just stored.
                    // The recursive call leaves doRefreshTokenProc false, so there is at most one
                    // refresh per request, and a second 403 is rethrown.
                    HttpWebRequest reRequest = request.Method == "POST" ? CreatePostRequest(request.RequestUri.OriginalString) : CreateGetRequest(request.RequestUri.OriginalString);
                    reRequest.Headers.Add("Authorization", "Bearer " + AccessToken);


                    //リトライ
                    return GetRespons(reRequest, ref errorResposeString);
                }
                else
                {
                    // Any other WebException, or a 403 on a retry or token call, propagates with
                    // errorResposeString already set in the caller's variable.
                    throw;
                }
            }
            catch
            {
                // Exceptions other than WebException are rethrown unchanged, and no error text is
                // recorded.
                throw;
            }
        }
    }
}
