// Stand-in for the SkinSE window-skinning component (SkinSE.SkinSE_Net), which is not available here. The
// real one subclasses native windows to paint them in the product's skin; this plain stand-in gives the
// controls it is handed a flat look over plain WinForms and gives them back their own look on Clear.
using System.Collections.Generic;
using System.Windows.Forms;

namespace SkinSE
{
    public class SkinSE_Net
    {
        readonly Dictionary<Control, FlatStyle> skinned = new Dictionary<Control, FlatStyle>();

        public bool Started { get; private set; }

        public void Start()
        {
            Started = true;
        }

        /// <summary>Skins a control; the kind says what the control is (window, button, box...).</summary>
        public void SubclassWindowEx(Control control, int kind, string option)
        {
            var b = control as ButtonBase;
            if (!Started || b == null || skinned.ContainsKey(control)) return;
            skinned[control] = b.FlatStyle;
            b.FlatStyle = FlatStyle.Flat;
        }

        /// <summary>Gives every skinned control its own look back.</summary>
        public void Clear()
        {
            foreach (var pair in skinned)
                if (!pair.Key.IsDisposed) ((ButtonBase)pair.Key).FlatStyle = pair.Value;
            skinned.Clear();
        }
    }
}
