/*
 * Load callback; calling it with no argument passes TypeUcLoading.Default.
 */
namespace fax.Ui.MainMenuPanels
{
	public delegate void DelegateUcLoad(TypeUcLoading type = TypeUcLoading.Default);
}
