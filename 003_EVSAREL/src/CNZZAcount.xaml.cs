/*
 * Dialog that uses the shared MainWindow.appConfig as its data context. Its button saves that
 * config and closes with a true result only when both the code and password boxes are non-empty;
 * otherwise it shows a prompt.
 */
using System.Windows;

namespace EVSAREL
{
    /// <summary>
    /// CNZZAcount.xaml 的交互逻辑
    /// </summary>
    public partial class CNZZAcount :SkinLib.Windows.Controls.ModernDialog
    {
        public CNZZAcount()
        {
            InitializeComponent();
            this.DataContext = MainWindow.appConfig;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {

            if (!string.IsNullOrEmpty(CNZZCode.Text) && !string.IsNullOrEmpty(CNZZPassword.Text))
            {
                // Saving comes before DialogResult because setting DialogResult closes the dialog.
                // A true result is what lets the CNZZ page go on to navigate.
                Config.SaveConfig(MainWindow.appConfig);
                this.DialogResult = true;
            }
            else
                MessageBox.Show("请输入编号和密码", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
        }


    }
}
