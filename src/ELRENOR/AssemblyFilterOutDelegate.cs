/*
 * Delegate type that takes an Assembly and returns a bool verdict about it.
 */
using System.Reflection;

namespace ELRENOR
{
	public delegate bool AssemblyFilterOutDelegate( Assembly assembly );
}
