/*
 * Describes a created event by id, path, creation time, state and message, with the state kept as
 * free text.
 */
using System;

namespace TaltaVo.Models.Response
{
    public class UserDefinedEventAddResponse
    {
        public string Id { get; set; }
        public DateTime CreatedDate { get; set; }
        public string Path { get; set; }
        public string State { get; set; }
        public string Message { get; set; }
    }
}
