namespace SensorView.SoapExtensions
{
	/// <summary>
	/// Where a web-service call's transfer stands when progress is reported.
	/// </summary>
	public enum ProgressState
	{
		Started,
		InProgress,
		Completed
	}

	public delegate void ProgressDelegate(object sender, ProgressEventArgs args);
}
