/*
 * Declares a callback type that receives an exception raised during execution.
 */
using System;

namespace WeltaLin {
	public delegate void ExecutionError(Exception ex);
}
