// Replacement for the Evereal VideoCapture asset: FFmpegEncoder, here only the folder its videos go to.
namespace Evereal.VideoCapture
{
    public class FFmpegEncoder
    {
        public string saveFolderFullPath = "";
    }
}
