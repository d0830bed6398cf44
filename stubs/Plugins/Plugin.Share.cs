// Stand-in for Plugin.Share: opening an address in the phone's browser is printed as what the phone would open.
using System.Threading.Tasks;
using Plugin.Share.Abstractions;

namespace Plugin.Share.Abstractions
{
    public interface IShare
    {
        Task<bool> OpenBrowser(string url);
    }
}

namespace Plugin.Share
{
    public static class CrossShare
    {
        public static IShare Current { get; } = new ShareImplementation();

        private class ShareImplementation : IShare
        {
            public Task<bool> OpenBrowser(string url)
            {
                AndroidStandIn.Screen.Print("Browser opens " + url);
                return Task.FromResult(true);
            }
        }
    }
}
