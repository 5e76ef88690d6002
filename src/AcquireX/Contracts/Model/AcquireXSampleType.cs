namespace BrimerelFisher.Xcalibur.AcquireX.Contracts.Model
{
    /// <summary>
    /// What an injection measures; it decides which of its group's methods the injection runs.
    /// </summary>
    public enum AcquireXSampleType
    {
        None,
        MeasureCalibrationResponse,
        ReliabilityRun
    }
}
