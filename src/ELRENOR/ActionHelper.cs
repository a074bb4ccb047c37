/*
 * Builds a UnityAction<T> when T is known only as a runtime Type, by creating the matching closed
 * helper subclass through reflection. The resulting delegate calls the string callback with the
 * fixed message and the argument's text.
 */
namespace ELRENOR
{
	using System;
	using UnityEngine.Events;

	internal abstract class ActionHelper {
		// Creates a UnityAction<T> from System.Action<string,string>
		public static Delegate CreateAction(Type type, string msg, Action<string, string> call) {
			// MakeGenericType closes the nested generic helper over the runtime type, so callers
			// need no compile-time T.
			var helperType = typeof(ActionHelperT<>).MakeGenericType(type);
			var obj = Activator.CreateInstance(helperType);
			return ((ActionHelper)obj).CreateActionImpl(msg, call);
		}
		protected abstract Delegate CreateActionImpl(string msg, Action<string, string> call);

		class ActionHelperT<T> : ActionHelper {
			protected override Delegate CreateActionImpl(string msg, Action<string, string> call) {
				return new UnityAction<T>(obj => call(msg, obj.ToString()));
			}
		}
	}
}
