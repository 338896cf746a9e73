namespace TaltaVo.Models.Enum
{
    /// <summary>
    /// Result of an operation. A response left at its default has not succeeded.
    /// </summary>
    public enum StatusCode
    {
        Failure = 0,
        Success = 1
    }
}
