using System;

namespace NationalInstruments.VisaNS.Internal
{
	/// <summary>
	/// Wraps the job identifier VISA returns for an asynchronous operation.
	/// </summary>
	[Serializable]
	internal sealed class VisaJobHandle
	{
		private readonly int _jobId;

		public VisaJobHandle(int jobId)
		{
			_jobId = jobId;
		}

		public int JobId
		{
			get { return _jobId; }
		}

		public override bool Equals(object obj)
		{
			VisaJobHandle other = obj as VisaJobHandle;
			return other != null && other._jobId == _jobId;
		}

		public override int GetHashCode()
		{
			return _jobId;
		}
	}
}
