using System.Runtime.InteropServices;

namespace NationalInstruments.Internal
{
	/// <summary>The COM interface of the concurrent license manager, created as <see cref="CLManagerClass"/>.</summary>
	[ComImport]
	[Guid("FF568D72-35E1-4518-B240-118F334256FE")]
	[CoClass(typeof(CLManagerClass))]
	public interface CLManager : ICLManager
	{
	}
}
