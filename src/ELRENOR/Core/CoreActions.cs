/*
 * Two delegate types share one name: one takes a single generic argument, the other takes none.
 */
namespace ELRENOR.Core
{
    public delegate void CoreAction<T0>( T0 arg0 );
    public delegate void CoreAction();
}
