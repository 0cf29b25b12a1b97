namespace ShosabiApiLibrary
{
    /// <summary>
    /// アクセストークン取得API呼出結果
    /// </summary>
    public class ResponseGetAccessToken
    {
        public string ErrorResponsString { get; set; }
        public string ErrorName { get; set; }
        public string Message { get; set; }
    }
}
