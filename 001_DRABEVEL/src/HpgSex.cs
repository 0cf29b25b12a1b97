namespace DRABEVEL
{
    /// <summary>
    /// A subject's sex as HpgPatient stores it; Non when not given.
    /// </summary>
    public enum HpgSex
    {
        Non, Male, Female
    }

    /// <summary>
    /// A subject's affected side as HpgPatient stores it; sideNon when neither.
    /// </summary>
    public enum HpgSide
    {
        sideNon, sideLeft, sideRight
    }
}
