/*
 * Holds a server error reply: an int code, a debug string, en, tw and a hide flag.
 */
namespace WELNORO {
    public class ServerResponseError {
        public int code;
        public string debug;
        public string en;
        public string tw;
        public bool hide;

        public ServerResponseError() {

        }
    }
} // namespace
