namespace Mars.inPhoto.Core.Processing
{
    /// <summary>
    /// Preview runs on live frames only, CaptureOnly on captures only, IsParallel and
    /// IsStrictlySerial on live frames and IsParallel on captures too.
    /// </summary>
    public enum ProcessorMode
    {
        Preview,
        CaptureOnly,
        IsParallel,
        IsStrictlySerial
    }
}
