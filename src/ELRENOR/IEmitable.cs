/*
 * Contract exposing a single read-only PayloadType property of type System.Type.
 */
using System;

namespace ELRENOR
{
	public interface IEmitable
	{
		Type PayloadType { get; }
	}
}
