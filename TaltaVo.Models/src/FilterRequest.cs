/*
 * Bundles filter criteria for a query; the two date bounds are non-nullable, so unset ones hold
 * DateTime.MinValue.
 */
using System;
using TaltaVo.Models.Enum;

namespace TaltaVo.Models
{
    public class FilterRequest
    {
        public string Value { get; set; }
        public NodeType Type { get; set; }
        public string ServerName { get; set; }
        public bool IncludeEnabled { get; set; }
        public bool IncludeDisabled { get; set; }
        public DateTime DateModifiedFrom { get; set; }
        public DateTime DateModifiedTo { get; set; }
        public bool IncludeInterconnect { get; set; }
    }
}
