using System.Drawing;
using System.Windows.Forms;

namespace fax.Ui
{
    /// <summary>
    /// Base of the screens that frmContainer shows one at a time; a screen ends by setting UcReturn
    /// and disposing itself (Dispose unless set otherwise, which frmContainer leaves alone).
    /// </summary>
    public class ucBaseControl : UserControl
    {
        public event DelegateLoading OnLoadData;
        public event DelegateLoad OnStopLoadData;

        public UcResult UcReturn { get; protected set; }

        public ucBaseControl()
        {
            UcReturn = UcResult.Dispose;
            BackColor = Color.White;
        }

        protected void LoadData(TypeUcLoading type = TypeUcLoading.Default)
        {
            if (OnLoadData != null) { OnLoadData(type); }
        }

        protected void StopLoadData()
        {
            if (OnStopLoadData != null) { OnStopLoadData(); }
        }

        /// <summary>
        /// Ends the screen with the result, from any thread
        /// </summary>
        protected void Close(UcResult result)
        {
            UcReturn = result;
            DelegateLoad dispose = () => Dispose();
            Invoke(dispose);
        }
    }
}
