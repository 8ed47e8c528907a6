/*
 * Writes the lines from all loggers to one log file per process under local application data, and
 * wires this into Autofac. A LoggerFactory is built first and passed to NamedLoggerFactoryModule.
 * Each resolved ILogger then carries a category name and writes through the factory's shared,
 * locked writer. WithInjectedResourcesFrom stores the container for Avalonia views.
 */
using System.Reflection;
using Autofac;
using Avalonia;
using Eltador.ViewModels;
using Module = Autofac.Module;

namespace Eltador.RendererHost;

public class LoggerFactory
{
    private readonly StreamWriter _writer;

    public LoggerFactory(string name, Assembly assembly)
    {
        Directory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Eltador", "Logs");
        // Fully qualified because the Directory property hides the System.IO type inside this
        // class. CreateDirectory does nothing if the folder already exists.
        System.IO.Directory.CreateDirectory(Directory);
        // Name "Host" in process 4321 gives Host_<local yyyyMMdd_HHmmss>_4321.log, so concurrent
        // processes get separate files.
        var fileName = $"{name}_{DateTime.Now:yyyyMMdd_HHmmss}_{Environment.ProcessId}.log";
        // AutoFlush pushes every line to disk as it is written, so the file stays readable if the
        // process dies.
        _writer = new StreamWriter(Path.Combine(Directory, fileName), append: true) { AutoFlush = true };
        // The first line records the assembly's name and version.
        Write(name, LogLevel.Information, $"{assembly.GetName().Name} {assembly.GetName().Version}", null);
    }

    public string Directory { get; }

    public ILogger CreateLogger(string categoryName) => new Logger(this, categoryName);

    private void Write(string categoryName, LogLevel logLevel, string message, Exception? exception)
    {
        // Every Logger shares this writer, so the lock keeps a message and its exception text
        // together when threads log at once.
        lock (_writer)
        {
            _writer.WriteLine($"{DateTime.Now:O} [{logLevel}] {categoryName}: {message}");
            if (exception is not null)
            {
                _writer.WriteLine(exception);
            }
        }
    }

    private sealed class Logger : ILogger
    {
        private readonly LoggerFactory _factory;
        private readonly string _categoryName;

        public Logger(LoggerFactory factory, string categoryName)
        {
            _factory = factory;
            _categoryName = categoryName;
        }

        /// <summary>
        /// Scopes are not supported, and BeginScope returns null.
        /// </summary>
        public IDisposable? BeginScope<TState>(TState state) where TState : notnull => null;

        public bool IsEnabled(LogLevel logLevel) => logLevel != LogLevel.None;

        /// <summary>
        /// The formatter builds the message text. The exception is passed along too, so its full
        /// text follows on separate lines.
        /// </summary>
        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
            => _factory.Write(_categoryName, logLevel, formatter(state, exception), exception);
    }
}

public class NamedLoggerFactoryModule : Module
{
    private readonly LoggerFactory _loggerFactory;

    public NamedLoggerFactoryModule(LoggerFactory loggerFactory)
    {
        _loggerFactory = loggerFactory;
    }

    /// <summary>
    /// Each ILogger resolve creates a new Logger. The category is the value of the first
    /// NamedParameter if that value is a string, whatever the parameter's name; otherwise it is
    /// "Eltador".
    /// </summary>
    protected override void Load(ContainerBuilder builder)
        => builder.Register((_, parameters) => _loggerFactory.CreateLogger(
                parameters.OfType<NamedParameter>().Select(parameter => parameter.Value as string).FirstOrDefault() ?? "Eltador"))
            .As<ILogger>();
}

public static class LoggingExtensions
{
    /// <summary>
    /// Works with the module above: the name travels as a NamedParameter and becomes the logger's
    /// category.
    /// </summary>
    public static ILogger ResolveLogger(this IComponentContext context, string name)
        => context.Resolve<ILogger>(new NamedParameter("name", name));

    /// <summary>
    /// The message is an argument to a fixed "{Message}" template, so braces inside it are not read
    /// as placeholders.
    /// </summary>
    public static void LogException(this ILogger logger, Exception exception, string message, LogLevel level = LogLevel.Error)
        => logger.Log(level, exception, "{Message}", message);

    public static void Resolve<T>(this IComponentContext context, out T service) where T : notnull
        => service = context.Resolve<T>();

    /// <summary>
    /// Sets the static container that views reach through AvaloniaContext. Call it before any view
    /// resolves services.
    /// </summary>
    public static AppBuilder WithInjectedResourcesFrom(this AppBuilder builder, IContainer container)
    {
        AvaloniaContext.Current = container;
        return builder;
    }
}
