// Stand-in for RestSharp.Contrib.HttpUtility (outside code): hands on to System.Web.HttpUtility.
using System.Collections.Specialized;

namespace RestSharp.Contrib
{
    public static class HttpUtility
    {
        public static NameValueCollection ParseQueryString(string query) => System.Web.HttpUtility.ParseQueryString(query);
    }
}
