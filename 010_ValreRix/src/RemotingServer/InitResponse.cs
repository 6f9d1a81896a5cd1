/*
 * Plain reply data: a cookie, desktop id, root object and debug flag.
 */
namespace RenriNex.Remoting.Server
{
    internal class InitResponse
    {
        public string Cookie { get; set; }
        public string DesktopId { get; set; }
        public object Root { get; set; }
        public bool Debug { get; set; }
    }
}
