/*
 * Load, loading and progress callbacks; calling DelegateLoading with no argument passes
 * TypeUcLoading.Default.
 */
namespace fax.Ui
{
	public delegate void DelegateLoad();
	public delegate void DelegateLoading(TypeUcLoading type = TypeUcLoading.Default);
	public delegate void ProgressUpdateDelegate();
}
