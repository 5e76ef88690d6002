namespace BrimerelFisher.Xcalibur.Service.ImplAcquireX;

using System.ComponentModel.Composition;
using BrimerelFisher.Xcalibur.AcquireX.Contracts.Services.Acquisition;
using BrimerelFisher.Xcalibur.AcquireX.Parts;
using BrimerelFisher.Xcalibur.Service.Contract;

/// <summary>
/// Both extensions include the leading dot, so they append directly to a base name; being const,
/// their values compile into every caller.
/// </summary>
internal static class XcaliburFileExtension
{
	#region Fields

	/// <summary>
	/// Instrument method extension.
	/// </summary>
	public const string InstrumentMethodExt = ".meth";

	/// <summary>
	/// The raw file extension.
	/// </summary>
	public const string RawFileNameExt = ".raw";

	#endregion Fields
}
