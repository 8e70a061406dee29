/// <summary>
/// What the local data player plays: one file, a set of PCD files, or a set of Apollo record
/// files (LocalDataController.currentPlayingFilesType).
/// </summary>
public enum PlayingFilesType
{
    single,
    multiPcd,
    multiRecord
}
