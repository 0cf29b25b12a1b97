namespace DRABEVEL
{
    public delegate void RecEvent();
    public delegate void SendStop();
    public delegate void SnapshootStart_Event();

    /// <summary>
    /// The record controls (WorkSpace_RecordControl on screen 1, WorkSpace_RecordControl_3 on
    /// screen 2) declare this type; the work space calls them through their own classes.
    /// </summary>
    public interface WorkSpace_RecordControl_Interface
    {
    }
}
