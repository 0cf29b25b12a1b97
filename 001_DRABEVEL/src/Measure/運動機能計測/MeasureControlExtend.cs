namespace DRABEVEL.Measure.運動機能計測
{
    /// <summary>
    /// An ADL measurement window: after playback analysis (IsAnalized) it names the frame that
    /// the course result shows (SelectedFrame, -1 when none).
    /// </summary>
    public interface MeasureControlExtend : MeasureControl
    {
        bool IsAnalized { get; }
        long SelectedFrame { get; }
    }
}
