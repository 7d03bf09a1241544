namespace SensorView.Windows
{
    /// <summary>
    /// Processor type values; Unknown is numbered 3, and All, after it, stands for every
    /// architecture.
    /// </summary>
    public enum ProcessorArchitecture
    {
        X86 = 0,
        X64 = 1,
        Ia64 = 2,
        Unknown = 3,
        All
    }
}
