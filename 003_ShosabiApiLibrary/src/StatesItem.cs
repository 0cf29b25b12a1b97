namespace ShosabiApiLibrary
{
    /// <summary>
    /// 成否判定の検査結果1件
    /// </summary>
    public class StatesItem
    {
        public string ShosabiId { get; set; }
        public string MeasurementTime { get; set; }
        public string Description { get; set; }
        public string TargetPath { get; set; }
        public string JsonPath { get; set; }
    }
}
