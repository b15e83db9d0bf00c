/*
 * The constructor only assigns window properties, so derived dialogs inherit them. XAML
 * attributes, which InitializeComponent applies later, can still override them.
 */
using System.Windows;

namespace SkinLib.Windows.Controls
{
    /// <summary>
    /// 对话框窗口：以ShowDialog显示，大小随内容，居中
    /// </summary>
    public class ModernDialog : Window
    {
        public ModernDialog()
        {
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }
    }
}
