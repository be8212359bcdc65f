/*
 * Holds an operation's outcome as a success flag plus response and error text.
 */
using System.Web;

namespace Braverio.SeoManager.modules.BraverioSeoUrl
{
    public class Resp
    {
        public string Response { get; set; }
        public string Error { get; set; }
        public bool Success { get; set; }
    }
}
