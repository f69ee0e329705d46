namespace ZalteTia.DataInfo;

/// <summary>
/// Who holds a captured fingerprint (FingerResult.holdBy).
/// </summary>
public enum FingerHolderType : byte
{
    FH_NULL = 0,
    FH_USER = 1,
    FH_DEVICE = 2,
}
