/*
 * Disposes the referenced value if it is non-null, then resets the caller's variable to default.
 */
using System;

namespace DallaVo.Helper {

	public static class DisposableHelper {

		public static void DisposeAndMakeDefault<TDisposable>(ref TDisposable disposable) where TDisposable : IDisposable {
			if (disposable != null) {
				disposable.Dispose();
				disposable = default;
			}
		}

	}

}
