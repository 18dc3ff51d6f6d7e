using ExpansionDownloader.Service;

namespace BranoniaGame
{
    /// <summary>
    /// The app's service that downloads the expansion file when it is missing.
    /// </summary>
    public class ObbDownloadService : DownloaderService
    {
    }
}
