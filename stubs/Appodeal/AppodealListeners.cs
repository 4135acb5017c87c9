// Stand-in for the Appodeal ads library (AppodealAds.Unity.Common): ad services are not rebuilt;
// these are the library's video callback interfaces, with the methods that the stand-in invokes.
namespace AppodealAds.Unity.Common
{
    public interface INonSkippableVideoAdListener
    {
        void onNonSkippableVideoShown();
        void onNonSkippableVideoFinished();
        void onNonSkippableVideoClosed();
    }

    public interface IRewardedVideoAdListener
    {
    }
}
