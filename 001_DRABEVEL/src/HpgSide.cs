namespace DRABEVEL
{
    /// <summary>
    /// 患側: the patient's affected side; sideNon when none was entered.
    /// </summary>
    public enum HpgSide
    {
        sideNon,
        sideLeft,
        sideRight
    }
}
