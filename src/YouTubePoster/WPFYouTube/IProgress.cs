/*
 * Lets the uploader report percent done and poll for a cancel request.
 */
namespace YouTubeV3
{
    public interface IProgress
    {
        void SetProgress(double dPercent);
        bool GetCanceled();
    }
}
