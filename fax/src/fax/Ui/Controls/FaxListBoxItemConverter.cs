using System.ComponentModel;

namespace fax.Ui.Controls
{
    /// <summary>
    /// Shows a FaxListBoxItem's properties in the designer.
    /// </summary>
    public class FaxListBoxItemConverter : ExpandableObjectConverter
    {
    }
}
