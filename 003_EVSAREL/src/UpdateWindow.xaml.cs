/*
 * Shown modally, the dialog closes when either button sets DialogResult, and ShowDialog returns
 * true for update and false for cancel.
 */
using System.Windows;

namespace EVSAREL
{
    /// <summary>
    /// UpdateWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateWindow : SkinLib.Windows.Controls.ModernDialog
    {
        public UpdateWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 设置更新信息
        /// </summary>
        /// <param name="info"></param>
        public void SetUpdateInfo(string info)
        {
            UpdateInfo.Text = info;
        }

        private void Update_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog; on a window opened with
            // Show, the assignment throws InvalidOperationException.
            this.DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
