namespace Eltador.StandaloneHost;

public static class Program
{
    [STAThread]
    public static int Main(string[] args)
        => args.Contains("--showFeedback") ? FeedbackHost.Main(args) : StandaloneHost.Main(args);
}
