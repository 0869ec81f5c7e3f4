/*
 * Declares a callback that hands over a single untyped object.
 */
using WeltaLin;

namespace fax.Ui.Controls
{
	public delegate void DelegateGetObject(object obj);
}
