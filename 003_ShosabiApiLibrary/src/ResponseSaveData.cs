namespace ShosabiApiLibrary
{
    /// <summary>
    /// データ保存API呼出結果
    /// </summary>
    public class ResponseSaveData
    {
        public ResponseGetAccessToken ResponseGetAccessToken { get; set; }
        public string ErrorResponsString { get; set; }
        public string Result { get; set; }
        public string IdentificationId { get; set; }
        public string ErrorDescription { get; set; }
        public DataStatus DataStatus { get; set; }
    }
}
