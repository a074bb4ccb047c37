/*
 * Two callback delegate types over a Type; the second also receives an untyped userData object.
 */
using System;

namespace ELRENOR
{
	public delegate void ProcessTypeDelegate( Type type );
	public delegate void ProcessTypeUserDataDelegate( Type type, object userData );
}
