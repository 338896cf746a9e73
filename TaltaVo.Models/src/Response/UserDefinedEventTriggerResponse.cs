/*
 * Reports a trigger outcome as free-text state and message strings.
 */
namespace TaltaVo.Models.Response
{
    public class UserDefinedEventTriggerResponse
    {
        public string State { get; set; }
        public string Message { get; set; }
    }
}
