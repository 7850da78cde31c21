// Stand-in for Microsoft.WindowsCE.Forms.InputPanel, the soft keyboard of Windows Mobile devices,
// which the desktop framework lacks. Only the members InputTextBox uses; enabling it shows nothing.
namespace Microsoft.WindowsCE.Forms
{
    /// <summary>
    /// The device's soft keyboard; here Enabled is only stored.
    /// </summary>
    internal class InputPanel : System.ComponentModel.Component
    {
        public bool Enabled { get; set; }
    }
}
