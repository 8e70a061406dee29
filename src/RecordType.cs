/// <summary>
/// File format of a local SDK recording (UDPClient.recordDataType, chosen in LidarController).
/// </summary>
public enum RecordType
{
    pcd,
    pcd_binary,
    csv,
    beltarix_pc,
    beltarix_pc_xyz,
}
