// Stand-in for GoogleAnalysis.Shared, the analytics service, which is not rebuilt: it sends nothing.
namespace GoogleAnalysis.Shared
{
    public enum DataServicesPlatform
    {
        _360
    }

    public static class AnalysisServices
    {
        public static void Init(string application, string version, DataServicesPlatform platform)
        {
        }

        public static void Start()
        {
        }

        public static void SendExceptionTrack(string message, string application, string version)
        {
        }
    }
}
