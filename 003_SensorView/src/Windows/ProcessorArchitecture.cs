namespace SensorView.Windows
{
    /// <summary>
    /// Processor type values; Unknown is the last member, numbered 3.
    /// </summary>
    public enum ProcessorArchitecture
    {
        X86 = 0,
        X64 = 1,
        Ia64 = 2,
        Unknown = 3
    }
}
