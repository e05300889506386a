using Xamarin.Forms;

namespace ComanderoMovil.Controls
{
    /// <summary>
    /// Entry drawn without its border by the platform renderer.
    /// </summary>
    public class BorderlessEntry : Entry
    {
    }
}
