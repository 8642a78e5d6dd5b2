/*
 * Plain holder for a url string and a file string, with no logic.
 */
namespace Valvobex.net
{
    class DownloadFileVO
    {
        public string url;
        public string file;

        public DownloadFileVO()
        {
        }
    }
}
