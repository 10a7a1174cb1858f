/*
 * Base class that gives each Res_ message an int error_code.
 */
namespace BMNet {
    public class ResponseBase {
        public int error_code;
    }
}
