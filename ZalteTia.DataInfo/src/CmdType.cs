namespace ZalteTia.DataInfo;

/// <summary>
/// Where a record's checksum starts: a request frame sums from byte 1, after the 0xA5 head.
/// </summary>
public static class CmdType
{
    public const int Request = 1;
}
