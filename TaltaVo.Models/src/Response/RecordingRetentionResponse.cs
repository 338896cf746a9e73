/*
 * Returns retention details per device, each with a message and a start-to-end DateRange. The
 * detail list starts empty, while each Range stays null unless assigned.
 */
using System;
using System.Collections.Generic;

namespace TaltaVo.Models.Response
{
    public class RecordingRetentionResponse
    {
        public ICollection<RecordingRetention> RetentionDetails { get; set; } = new List<RecordingRetention>();

        public class RecordingRetention
        {
            public Guid DeviceId { get; set; }
            public string Message { get; set; }
            public DateRange Range { get; set; }
        }

        public class DateRange
        {
            public DateTime Start { get; set; }
            public DateTime End { get; set; }
        }
    }
}
