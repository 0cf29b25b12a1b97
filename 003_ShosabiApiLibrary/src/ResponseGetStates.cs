using System.Collections.Generic;

namespace ShosabiApiLibrary
{
    /// <summary>
    /// 成否判定API呼出結果
    /// </summary>
    public class ResponseGetStates
    {
        public ResponseGetAccessToken ResponseGetAccessToken { get; set; }
        public string ErrorResponsString { get; set; }
        public string Result { get; set; }
        public string IdentificationId { get; set; }
        public string ErrorDescription { get; set; }
        public DataStatus DataStatus { get; set; }
        public List<StatesItem> CheckResults { get; } = new List<StatesItem>();
    }
}
