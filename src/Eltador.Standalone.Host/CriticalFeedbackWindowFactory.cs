/*
 * Builds a feedback window from the injected delegate and fills in its title, subject and renderer
 * error code, so a crash report dialog opens with whatever details the caller has.
 */
using Eltador.AvaloniaTheme;
using Eltador.Localization;
using Eltador.Views;

namespace Eltador.StandaloneHost;

public class CriticalFeedbackWindowFactory
{
    private readonly Func<FeedbackWindow> _windowFactory;

    public CriticalFeedbackWindowFactory(Func<FeedbackWindow> windowFactory)
    {
        _windowFactory = windowFactory;
    }

    public EltadorWindow CreateCriticalDialog(string title = "", string subject = "", int rendererErrorCode = 0)
    {
        var defaultTitle = Localization.Feedback.ErrorReport_Defaults_Title;

        var feedbackWindow = _windowFactory();
        // An empty title or subject falls back to the localized default report title. With no
        // arguments, both get that default.
        feedbackWindow.Title = title == "" ? defaultTitle : title;
        feedbackWindow.ViewModel.Subject = subject == "" ? defaultTitle : subject;
        feedbackWindow.ViewModel.RendererErrorCode = rendererErrorCode;
        return feedbackWindow;
    }
}
