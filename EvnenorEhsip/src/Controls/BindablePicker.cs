namespace Evnenor.Ehsip.Controls
{
    /// <summary>
    /// The app's picker: the core's BindablePicker, styled by the app's renderer.
    /// </summary>
    public class BindablePicker : MobileCore.Controls.BindablePicker
    {
    }
}
