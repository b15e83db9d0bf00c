/*
 * Builds the whole window in code: a header with the client name as a hyperlink plus the version,
 * a menu generated from MenuLinks, and a Frame below them. Navigation flows one way through a
 * dependency property: a menu click writes ContentSource, and the Frame's Source is bound to it,
 * so setting ContentSource from code navigates the same way. The header texts likewise bind to
 * ClientName and Version, so they follow later changes.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Navigation;

namespace SkinLib.Windows.Controls
{
    /// <summary>
    /// 主窗口：顶部显示客户名称链接和版本，其下为菜单，菜单所选页面显示在框架中
    /// </summary>
    public class ModernWindow : Window
    {
        /// <summary>
        /// Registered without metadata, so each property is null until set, and the bound header
        /// texts and the Frame start empty.
        /// </summary>
        public static readonly DependencyProperty ContentSourceProperty = DependencyProperty.Register("ContentSource", typeof(Uri), typeof(ModernWindow));
        public static readonly DependencyProperty ClientNameProperty = DependencyProperty.Register("ClientName", typeof(string), typeof(ModernWindow));
        public static readonly DependencyProperty ClientUrlProperty = DependencyProperty.Register("ClientUrl", typeof(string), typeof(ModernWindow));
        public static readonly DependencyProperty VersionProperty = DependencyProperty.Register("Version", typeof(string), typeof(ModernWindow));

        /// <summary>
        /// 框架显示的页面
        /// </summary>
        public Uri ContentSource
        {
            get { return (Uri)GetValue(ContentSourceProperty); }
            set { SetValue(ContentSourceProperty, value); }
        }

        /// <summary>
        /// 客户名称
        /// </summary>
        public string ClientName
        {
            get { return (string)GetValue(ClientNameProperty); }
            set { SetValue(ClientNameProperty, value); }
        }

        /// <summary>
        /// 客户网站地址
        /// </summary>
        public string ClientUrl
        {
            get { return (string)GetValue(ClientUrlProperty); }
            set { SetValue(ClientUrlProperty, value); }
        }

        /// <summary>
        /// 版本
        /// </summary>
        public string Version
        {
            get { return (string)GetValue(VersionProperty); }
            set { SetValue(VersionProperty, value); }
        }

        /// <summary>
        /// 菜单链接（在XAML中设置）
        /// </summary>
        public ObservableCollection<Link> MenuLinks { get; } = new ObservableCollection<Link>();

        public ModernWindow()
        {
            Width = 1000;
            Height = 700;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            //页头：客户名称（链接至客户网站）和版本
            Run clientName = new Run();
            clientName.SetBinding(Run.TextProperty, new Binding("ClientName") { Source = this });
            Hyperlink clientLink = new Hyperlink(clientName);
            // Process.Start with a URL string hands it to the shell, which opens the default
            // browser; an empty or null ClientUrl makes the link do nothing.
            clientLink.Click += (s, e) =>
            {
                if (!string.IsNullOrEmpty(ClientUrl))
                    Process.Start(ClientUrl);
            };
            TextBlock version = new TextBlock { Margin = new Thickness(20, 0, 0, 0) };
            version.SetBinding(TextBlock.TextProperty, new Binding("Version") { Source = this });
            StackPanel header = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(10, 5, 10, 5) };
            header.Children.Add(new TextBlock(clientLink));
            header.Children.Add(version);

            //菜单：每个链接一项，点击后在框架中显示其页面
            Menu menu = new Menu { ItemsSource = MenuLinks, DisplayMemberPath = "DisplayName" };
            // MenuItem.ClickEvent bubbles from the generated item up to the menu, so one handler
            // covers every link. Each generated item's DataContext is its Link, which is how the
            // clicked entry is found. Clicking the current link again sets an equal value, which
            // raises no change, so the Frame does not reload.
            menu.AddHandler(MenuItem.ClickEvent, new RoutedEventHandler((s, e) =>
            {
                Link link = (e.OriginalSource as MenuItem)?.DataContext as Link;
                if (link != null)
                    ContentSource = link.Source;
            }));

            Frame frame = new Frame { NavigationUIVisibility = NavigationUIVisibility.Hidden };
            frame.SetBinding(Frame.SourceProperty, new Binding("ContentSource") { Source = this });

            // Header and menu are docked to the top in that order, and the Frame, added last,
            // fills the remaining space.
            DockPanel root = new DockPanel();
            DockPanel.SetDock(header, Dock.Top);
            DockPanel.SetDock(menu, Dock.Top);
            root.Children.Add(header);
            root.Children.Add(menu);
            root.Children.Add(frame);
            Content = root;
        }
    }
}
