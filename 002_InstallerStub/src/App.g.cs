#pragma warning disable 1591

namespace InstallerStub {
    using InstallerStub;
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Ink;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Effects;
    using System.Windows.Media.Media3D;
    using System.Windows.Media.TextFormatting;
    
    
    /// <summary>
    /// App
    /// </summary>
    public sealed partial class App : System.Windows.Application, System.IDisposable {
        
        private System.Threading.Mutex _mutex;
        
        private bool _contentLoaded;
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "10.0.8.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            this.Startup += new System.Windows.StartupEventHandler(this.Application_Startup);
            this.StartupUri = new System.Uri("MainWindow.xaml", System.UriKind.Relative);
            System.Uri resourceLocater = new System.Uri("/InstallerStub;V0.4.0.0;component/app.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\App.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }

private void Application_Startup(object sender, System.Windows.StartupEventArgs e)
        {
            EnsureSingleInstance();
        }

private void EnsureSingleInstance()
        {
            _mutex = new System.Threading.Mutex(false, "PelsaraAppInstallerMutex", out var createdNew);

            var args = Environment.GetCommandLineArgs();
            if (createdNew) return;
            if(args.Length > 1 && args[1] == "--ignore-mutex") return;
            
            Environment.Exit(0);
        }
        
        public void Dispose()
        {
            _mutex?.Dispose();
        }
        
        /// <summary>
        /// Application Entry Point.
        /// </summary>
        [System.STAThreadAttribute()]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "10.0.8.0")]
        public static void Main() {
            InstallerStub.App app = new InstallerStub.App();
            app.InitializeComponent();
            app.Run();
        }
    }
}

#pragma warning restore 1591
