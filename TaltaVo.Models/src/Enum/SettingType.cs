namespace TaltaVo.Models.Enum
{
    /// <summary>
    /// Which list of a stream definition a setting belongs to.
    /// </summary>
    public enum SettingType
    {
        CodecType,
        FrameRate,
        ResolutionType,
        StreamingMode
    }
}
