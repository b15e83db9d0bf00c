/*
 * Dialog for the message center account that uses the shared MainWindow.appConfig as its data
 * context. Its button saves the config and closes with a true result only when both the account
 * name and password boxes have text; otherwise it shows a prompt.
 */
using System.Windows;

namespace EVSAREL
{
    /// <summary>
    /// MessageCenterUser.xaml 的交互逻辑
    /// </summary>
    public partial class MessageCenterUser : SkinLib.Windows.Controls.ModernDialog
    {
        public MessageCenterUser()
        {
            InitializeComponent();
            this.DataContext = MainWindow.appConfig;

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {

            if (!string.IsNullOrEmpty(AdminName.Text) && !string.IsNullOrEmpty(AdminPass.Text))
            {
                // The bool returned by SaveConfig is ignored here, so the dialog closes with true
                // even if saving fails.
                Config.SaveConfig(MainWindow.appConfig);
                this.DialogResult = true;
            }
            else
                MessageBox.Show("请输入账户和密码", "提示", MessageBoxButton.OK, MessageBoxImage.Information);

        }
    }
}
