/*
 * Entry point: initializes the app with a Bootstrapper and the command line, then runs it.
 */
using Pelsara.App.Framework;

namespace Pelsara.App;

public static class Program
{
    [STAThread]
    public static void Main(string[] args)
    {
        var app = new App();
        app.Init(new Bootstrapper(), args);
        app.InitializeComponent();
        app.Run();
    }
}
