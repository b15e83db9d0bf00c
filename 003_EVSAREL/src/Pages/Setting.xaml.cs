/*
 * Settings page bound to the shared MainWindow.appConfig, so edits change that object directly.
 * The save button writes it out and reports success, or failure along with EncryptConfig's error
 * text.
 */
using System.Windows;
using System.Windows.Controls;

namespace EVSAREL.Pages
{
    /// <summary>
    /// Setting.xaml 的交互逻辑
    /// </summary>
    public partial class Setting : Page
    {
        public Setting()
        {
            InitializeComponent();
            this.DataContext = MainWindow.appConfig;
        }

        private void SaveSetting_Click(object sender, RoutedEventArgs e)
        {
            if (EVSAREL.Config.SaveConfig(MainWindow.appConfig))
            {
                MessageBox.Show("配置保存成功！", "保存配置", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else {
                MessageBox.Show("配置保存失败！" + EncryptConfig.ErrorStr, "保存配置", MessageBoxButton.OK, MessageBoxImage.Stop);
            }
        }
    }
}
