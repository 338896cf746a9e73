/*
 * Holds a recording service's key and its web server host, port and URI, all as strings.
 */
namespace TaltaVo.Models
{
    public class RecordingService
    {
        public string pkid { get; set; }
        public string webserver_hostname { get; set; }
        public string webserver_port { get; set; }
        public string webserver_uri { get; set; }
    }
}
