namespace ShosabiApiLibrary
{
    /// <summary>
    /// イベント名取得API呼出結果
    /// </summary>
    public class ResponseGetEventName
    {
        public ResponseGetAccessToken responseGetAccessToken { get; set; }
        public string ErrorResponsString { get; set; }
        public string Result { get; set; }
        public string TrainingName { get; set; }
        public string EventName { get; set; }
    }
}
