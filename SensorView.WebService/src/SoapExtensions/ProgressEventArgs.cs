/*
 * Event data for one progress report: an amount processed, a total size, an identifying string and
 * a ProgressState, all settable after construction.
 */
using System;

namespace SensorView.SoapExtensions
{
	public class ProgressEventArgs : EventArgs
	{
		public ProgressEventArgs(int processedSize, long totalSize, string guid, ProgressState status)
		{
			ProcessedSize = processedSize;
			TotalSize = totalSize;
			Guid = guid;
			State = status;
		}

		public int ProcessedSize { get; set; }

		public long TotalSize { get; set; }

		public string Guid { get; set; }

		public ProgressState State { get; set; }
	}
}
