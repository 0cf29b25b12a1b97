namespace ShosabiApiLibrary
{
    /// <summary>
    /// データ検査結果
    /// </summary>
    public enum DataStatus
    {
        /// <summary>
        /// 未送信
        /// </summary>
        Unsent,
        /// <summary>
        /// 検査エラー
        /// </summary>
        CheckError,
        /// <summary>
        /// 検査正常
        /// </summary>
        CheckOk,
        /// <summary>
        /// 申請登録済み
        /// </summary>
        Registered,
        /// <summary>
        /// 処理状況問合中
        /// </summary>
        Processing
    }
}
