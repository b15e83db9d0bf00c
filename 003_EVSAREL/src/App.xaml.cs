/*
 * Runs startup in three stages: installs a pending updater package, asks the server whether
 * another version is published, and only then shows the login dialog. OnStartup keeps the app open
 * with OnExplicitShutdown while these dialogs come and go. It switches to closing with the main
 * window only after a successful login. A true result from AskForUpdate means the user accepted
 * the update or the server marked it as forced; it starts Update.exe and ends this process without
 * logging in.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Text;
using System.IO;
using System.Diagnostics;
using static Common.ProductConfig;
using System.Reflection;
using System.Net;
using System.Xml;

namespace EVSAREL
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            // Under the default mode, closing the update or login dialog, the only windows open at
            // that point, would end the application.
            Application.Current.ShutdownMode = System.Windows.ShutdownMode.OnExplicitShutdown;
            EVSAREL.MainWindow.ProgramVersion = Assembly.GetExecutingAssembly().GetName().Version;
           
            if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "Update.exe.pak"))
            {
                try
                {
                    //先结束本目录下现有的update进程，其它目录的同名进程不管
                    Process[] m_prs = null;
                    // Repeats until no Update process started from this directory's Update.exe
                    // remains, sleeping 250 ms after each round so the killed processes can exit
                    // and release the file.
                    while ((m_prs = Array.FindAll(Process.GetProcessesByName("Update"), m_p => m_p.MainModule.FileName == (AppDomain.CurrentDomain.BaseDirectory + "Update.exe"))).Length > 0)
                    {
                        foreach (Process m_p in m_prs)
                        {
                            m_p.Kill();
                        }
                        System.Threading.Thread.Sleep(250);
                    }
                    //检测升级文件是否有效
                    FileInfo m_file = new FileInfo(AppDomain.CurrentDomain.BaseDirectory + "Update.exe.pak");
                    // An empty package is not copied but is still deleted, so it does not trigger
                    // this block again on the next start.
                    if (m_file.Length > 0)
                    {
                        File.Copy(AppDomain.CurrentDomain.BaseDirectory + "Update.exe.pak", AppDomain.CurrentDomain.BaseDirectory + "Update.exe", true);
                    }
                    File.Delete(AppDomain.CurrentDomain.BaseDirectory + "Update.exe.pak");

                }
                catch (Exception)
                {
                    // Any failure while killing, copying or deleting stops startup before the
                    // update check and the login.
                    MessageBox.Show("自动更新程序升级失败，请重新安装本软件！", "严重错误", MessageBoxButton.OK, MessageBoxImage.Error);
                    Shutdown();
                    return;
                }
            }
            if (AskForUpdate())
            {
                try
                {
                    Process.Start(AppDomain.CurrentDomain.BaseDirectory+"Update.exe");
                    Shutdown();
                }
                catch (Exception E)
                {
                    MessageBox.Show("无法启动更新程序，请重新安装软件！\r\n错误信息："+E.Message, "启动更新失败", MessageBoxButton.OK, MessageBoxImage.Error);
                    Shutdown();
                }
            }
            else
            {
                LoginWindow m_login = new LoginWindow();
                bool? m_val = m_login.ShowDialog();
                // Only an explicit true continues; a cancelled or closed login dialog yields false
                // or null and shuts the app down.
                if (m_val.HasValue && m_val.Value)
                {
                    base.OnStartup(e); Application.Current.ShutdownMode = System.Windows.ShutdownMode.OnMainWindowClose;
                }
                else
                {
                    Shutdown();
                }
            }
            
        }

        /// <summary>
        /// 检查是否存在更新包
        /// </summary>
        /// <returns></returns>
        private static bool AskForUpdate()
        {
            try
            {
                XmlDocument m_doc = new XmlDocument();
                string m_updateUrl = "http://" + ProductInfo.ServerDomain + "/UpdatePackage/Desktop/" + ProductInfo.ProductName + "_UpdateInfo.xml";
                WebClient wc = new WebClient();
                wc.Encoding = Encoding.UTF8;
                string m_content = wc.DownloadString(m_updateUrl);
                m_doc.LoadXml(m_content);

                // The root's children are read by position: version, update notes, release date,
                // and a force flag that bool.Parse accepts as true or false in any case. A missing
                // child, bad version text or bad flag throws and is caught as no update.
                Version m_ver = new Version(m_doc.DocumentElement.ChildNodes[0].InnerText);
                string m_updateContent = m_doc.DocumentElement.ChildNodes[1].InnerText;
                string m_time = m_doc.DocumentElement.ChildNodes[2].InnerText;
                bool IsForce = bool.Parse(m_doc.DocumentElement.ChildNodes[3].InnerText);

                Version MyVersion = Assembly.GetExecutingAssembly().GetName().Version;

                // Any difference counts, so a published version older than the running one is
                // offered as well.
                if (m_ver != MyVersion)
                {
                    UpdateWindow win = new UpdateWindow();
                    win.Title = "发现新版本，是否更新";
                    win.SetUpdateInfo("最新版本：" + m_ver.ToString() + "\r\n发布日期：" + m_time + "\r\n更新内容：\r\n" + m_updateContent);
                    bool? m_result = win.ShowDialog();
                    if (m_result.GetValueOrDefault() && m_result.HasValue)
                    {
                        return true;
                    }
                    else
                    {
                        //强制更新不能跳过，同样启动更新程序
                        return IsForce;
                    }
                }
                else { return false; }

            }
            catch (Exception)
            {
                // With no network or a bad XML file, startup simply goes on to the login dialog.
                return false;
            }
        }
    }
}
