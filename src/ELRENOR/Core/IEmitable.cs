using System;

namespace ELRENOR.Core
{
	/// <summary>
	/// Separate from ELRENOR.IEmitable; the two interfaces are not interchangeable types.
	/// </summary>
	public interface IEmitable
	{
		Type PayloadType { get; }
	}
}
