/*
 * Feedback dialog that binds to its view model and sends the report when Send is clicked.
 */
using Avalonia.Interactivity;
using Eltador.AvaloniaTheme;
using Eltador.ViewModels.Feedback;

namespace Eltador.Views;

public partial class FeedbackWindow : EltadorWindow
{
    public FeedbackWindow(FeedbackViewModel viewModel)
    {
        // Set before InitializeComponent so bindings find the DataContext as they are created.
        ViewModel = viewModel;
        DataContext = viewModel;
        InitializeComponent();
    }

    public FeedbackViewModel ViewModel { get; }

    private async void OnSendClick(object? sender, RoutedEventArgs e)
    {
        // The button is disabled while sending and enabled again only if sending failed, so a sent
        // report cannot be sent twice.
        SendButton.IsEnabled = false;
        SendButton.IsEnabled = !await ViewModel.SendAsync();
    }
}
