namespace BloodLust
{
    /// <summary>
    /// The counter of a BloodLustStruct that a kill or a death adds to.
    /// </summary>
    public enum KillType
    {
        Common,
        Arrow,
        Blot,
        Throwing,
        Mount,
        Killed
    }
}
