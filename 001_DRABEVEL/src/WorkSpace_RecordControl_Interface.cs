namespace DRABEVEL
{
    public delegate void RecEvent();
    public delegate void SendStop();
    public delegate void SnapshootStart_Event();

    /// <summary>
    /// What the work space asks of a record control (WorkSpace_RecordControl on screen 1,
    /// WorkSpace_RecordControl_3 on screen 2): its record, stop, skip and snapshot events and buttons.
    /// </summary>
    public interface WorkSpace_RecordControl_Interface
    {
        event SendStop sendStopEvent;
        event SendStop sendSkipEvent;
        event RecEvent sendRecEvent;
        event SnapshootStart_Event Send_SnapshootStart_Event;

        bool Flag_record { get; }
        bool Flag_MultiPhoto { get; }

        void btRecPress();
        void PushRecordStartStopButton();
        void changeSnapshootButton();
        void FinaliceRecordingCourse();
        void ChangeToCourseMode(bool on_off);
        void CourseExecute_BackBeforeExercise();
        void SkipExercise();
    }
}
