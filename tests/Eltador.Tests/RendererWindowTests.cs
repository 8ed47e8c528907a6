using System.Globalization;
using Autofac;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.LogicalTree;
using Eltador.AvaloniaTheme;
using Eltador.EltadorSettings.Localization;
using Eltador.RendererApi;
using Eltador.RendererHost;
using Eltador.StandaloneHost;
using Eltador.ViewModels.Renderer;
using Eltador.Views;

namespace Eltador.Tests;

public class RendererWindowTests
{
    private static IContainer Container => StandaloneHost.StandaloneHost.Container;

    [AvaloniaFact]
    public void Window_opens_with_the_default_caption_and_loading_screen()
    {
        var window = Container.Resolve<StandaloneRendererWindow>();
        window.Show();

        Assert.Equal("Eltador Standalone", window.Title);
        Assert.True(window.FindControl<Grid>("LoadingPanel")!.IsVisible);
        Assert.All(window.FindControl<Grid>("LoadingPanel")!.GetLogicalDescendants().OfType<Image>(), image => Assert.NotNull(image.Source));
        window.Close();
    }

    [AvaloniaTheory]
    [InlineData(false)]
    [InlineData(true)]
    public void Loading_screen_is_the_shipped_one_else_the_defaults(bool shipped)
    {
        var path = Path.Combine(AppContext.BaseDirectory, "StandaloneLoadingScreen.png");
        if (shipped)
        {
            using var file = File.Create(path);
            Avalonia.Platform.AssetLoader.Open(LoadingPanelViewModel.DefaultLoadingBackgroundPath).CopyTo(file);
        }
        try
        {
            var viewModel = new StandaloneLoadingPanelViewModel(new StandaloneHostCustomizationProvider());

            Assert.Equal(shipped ? new Uri(path) : LoadingPanelViewModel.DefaultLoadingBackgroundPath, viewModel.BackgroundPath);
            Assert.Equal(shipped ? null : LoadingPanelViewModel.DefaultLoadingForegroundPath, viewModel.ForegroundPath);
            Assert.NotNull(new ImageConverter().Convert(viewModel.BackgroundPath, typeof(object), null, CultureInfo.InvariantCulture));
        }
        finally
        {
            File.Delete(path);
        }
    }

    [AvaloniaFact]
    public async Task Renderer_loads_in_the_window_and_stops_when_it_closes()
    {
        var window = Container.Resolve<StandaloneRendererWindow>();
        window.Show();
        await window.LoadRendererAsync();

        Assert.False(window.FindControl<Grid>("LoadingPanel")!.IsVisible);
        Assert.IsType<RendererControl>(Assert.Single(window.FindControl<Panel>("RendererPlaceholder")!.Children));
        var renderer = ((EltadorInstance)Container.Resolve<IEltadorInstance>()).Renderer!;
        Assert.Equal("0", renderer.Settings["g_displayLoadingScreen"]);
        Assert.Equal(Container.Resolve<ILanguagesProvider>().ActiveLanguage.Name, renderer.Settings["g_locale"]);

        window.Close();
        await Container.Resolve<ShutdownManager>().RequestShutdownAsync().WaitAsync(TimeSpan.FromSeconds(5));
    }

    [AvaloniaFact]
    public async Task Closing_the_window_while_loading_cancels_and_stops_the_renderer()
    {
        var window = Container.Resolve<StandaloneRendererWindow>();
        window.Show();
        var loading = window.LoadRendererAsync();
        await TestApp.WaitUntil(() => window.EltadorRendererManager is not null);

        window.Close();

        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => loading);
        await Container.Resolve<ShutdownManager>().RequestShutdownAsync().WaitAsync(TimeSpan.FromSeconds(5));
    }

    [AvaloniaFact]
    public async Task Renderer_error_opens_the_critical_feedback_window_with_its_code()
    {
        await StandaloneHost.StandaloneHost.Current.LoadRendererTask;
        var opened = new List<FeedbackWindow>();
        Control.LoadedEvent.AddClassHandler<FeedbackWindow>((feedbackWindow, _) => opened.Add(feedbackWindow));
        var window = Container.Resolve<StandaloneRendererWindow>();
        window.Show();
        Environment.SetEnvironmentVariable("EltadorStandInRendererError", "7");
        try
        {
            await window.LoadRendererAsync();
            await TestApp.WaitUntil(() => opened.Count > 0);
        }
        finally
        {
            Environment.SetEnvironmentVariable("EltadorStandInRendererError", null);
        }

        var crashWindow = Assert.Single(opened);
        Assert.Equal(Localization.Feedback.ErrorReport_Defaults_Title, crashWindow.Title);
        Assert.Equal(Localization.Feedback.ErrorReport_Defaults_Title, crashWindow.ViewModel.Subject);
        Assert.Equal(7, crashWindow.ViewModel.RendererErrorCode);
        crashWindow.Close();
        window.Close();
    }

    [Theory]
    [InlineData("de-DE", "de", "Wird geladen...")]
    [InlineData("fr-FR", "en", "Loading...")]
    [InlineData("", "en", "Loading...")]
    public void Language_follows_the_culture_and_falls_back_to_english(string culture, string language, string loadingText)
    {
        var languagesProvider = (StandaloneLanguagesProvider)Container.Resolve<ILanguagesProvider>();

        languagesProvider.SetActiveLanguage(culture);

        Assert.Equal(language, languagesProvider.ActiveLanguage.Name);
        Assert.Equal(loadingText, Localization.Miscellaneous.Generic_Loading_Name);
    }
}
