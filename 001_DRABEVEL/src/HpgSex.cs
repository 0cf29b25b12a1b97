namespace DRABEVEL
{
    /// <summary>
    /// 性別: the patient's sex; Non when it was not entered.
    /// </summary>
    public enum HpgSex
    {
        Non,
        Male,
        Female
    }
}
