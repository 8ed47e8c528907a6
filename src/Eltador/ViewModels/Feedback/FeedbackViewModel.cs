/*
 * Backs the feedback window. It holds the form fields, prefilled with the provider's default name
 * and email. On send it asks the provider to build the report and the client to post it, and
 * reports the outcome through Status instead of throwing.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Eltador.Feedback.Client;

namespace Eltador.ViewModels.Feedback;

public class FeedbackViewModel : INotifyPropertyChanged
{
    private readonly IFeedbackDataProvider _feedbackDataProvider;
    private readonly IFeedbackClient _feedbackClient;
    private string _subject = "";
    private string? _status;

    public FeedbackViewModel(IFeedbackDataProvider feedbackDataProvider, IFeedbackClient feedbackClient)
    {
        _feedbackDataProvider = feedbackDataProvider;
        _feedbackClient = feedbackClient;
        // A null default becomes an empty field.
        Name = feedbackDataProvider.DefaultFeedbackName ?? "";
        Email = feedbackDataProvider.DefaultFeedbackEmail ?? "";
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Only Subject and Status raise PropertyChanged. Bindings write the other fields, and
    /// SendAsync reads them.
    /// </summary>
    public string Name { get; set; }

    public string Email { get; set; }

    public string Subject
    {
        get => _subject;
        set => SetField(ref _subject, value);
    }

    public string Message { get; set; } = "";

    public int RendererErrorCode { get; set; }

    public string? Status
    {
        get => _status;
        private set => SetField(ref _status, value);
    }

    /// <summary>
    /// Returns true on success. Any exception, such as a missing feedback URL or a non-success HTTP
    /// status, turns into "Sending failed: ..." in Status and a false result.
    /// </summary>
    public async Task<bool> SendAsync()
    {
        try
        {
            var data = await _feedbackDataProvider.GetFeedbackDataAsync(Name, Email, Subject, Message, RendererErrorCode);
            await _feedbackClient.SendFeedbackAsync(data);
            Status = "Your report was sent. Thank you.";
            return true;
        }
        catch (Exception e)
        {
            Status = $"Sending failed: {e.Message}";
            return false;
        }
    }

    /// <summary>
    /// Raises PropertyChanged even when the value is unchanged. CallerMemberName supplies the
    /// property's name.
    /// </summary>
    private void SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = "")
    {
        field = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
